/*
 * Maps product category names between their lowercase string form and the Category enum. Any
 * string or value it does not recognise falls back to Tile, except a null string, which becomes
 * Unknown.
 */
using System;
using UnityEngine;

//!!!!***** This enum is mirrored in Solrevio.Service/Models/ProductCategory.cs *****!!!!
//!!!!********** Please keep the two in sync as the should match - or must !!! *********!!!!
public class ProductCategory
{
  public const string TILE = "tile";
  public const string CARPET = "carpet";
  public const string AREARUG = "arearug";
  public const string WALLART = "wallart";
  public const string WALLPAPER = "wallpaper";
  public const string COUNTER = "counter";
  public const string FURNITURE = "furniture";
  public enum Category
  {
    Tile,
    Carpet,
    Arearug,
    Wallart,
    Wallpaper,
    Counter,
    Furniture,
    /// <summary>
    /// Set to Int32.MaxValue, so it stays clear of the values 0 to 6 held by the other members.
    /// </summary>
    Unknown = Int32.MaxValue
  }

  /// <summary>
  /// Matching is exact and case-sensitive: "carpet" gives Carpet, but "Carpet" or an empty string
  /// logs a warning and gives Tile.
  /// </summary>
  public static Category EnumForString(string catString)
  {
    if (catString == null)
    {
      return Category.Unknown;
    }
    else if (catString.Equals(FURNITURE))
    {
      return Category.Furniture;
    }
    else if (catString.Equals(COUNTER))
    {
      return Category.Counter;
    }
    else if (catString.Equals(AREARUG))
    {
      return Category.Arearug;
    }
    else if (catString.Equals(WALLART))
    {
      return Category.Wallart;
    }
    else if (catString.Equals(WALLPAPER))
    {
      return Category.Wallpaper;
    }
    else if (catString.Equals(CARPET))
    {
      return Category.Carpet;
    }
    else if (catString.Equals(TILE))
    {
      return Category.Tile;
    }
    Debug.LogWarning("Unknown category string "+catString+" returning Tile");
    return Category.Tile;
  }

  /// <summary>
  /// Unknown has no string of its own and reaches the default, so a null string maps to Unknown and
  /// then to "tile"; the round trip does not give Unknown back.
  /// </summary>
  public static string StringForEnum(Category category)
  {
    switch (category)
    {
      case Category.Arearug: return AREARUG;
      case Category.Carpet: return CARPET;
      case Category.Counter: return COUNTER;
      case Category.Furniture: return FURNITURE;
      case Category.Tile: return TILE;
      case Category.Wallart: return WALLART;
      case Category.Wallpaper: return WALLPAPER;
      default: return TILE;
    }
  }

}
