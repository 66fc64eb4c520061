/*
 * Defines the lowercase color names used as string keys and exposes all eleven as one list, so a
 * color string can be checked by membership instead of against each constant.
 */
using System.Collections.Generic;

//!!!!***** This enum is mirrored in Solrevio.Service/Models/ColorEnumStrings.cs *****!!!!
//!!!!********** Please keep the two in sync as the should match - or must !!! *********!!!!
public class ColorEnumStrings
{
  public const string BLACK = "black";
  public const string WHITE = "white";
  public const string GRAY = "gray";
  public const string RED = "red";
  public const string YELLOW = "yellow";
  public const string BLUE = "blue";
  public const string BROWN = "brown";
  public const string ORANGE = "orange";
  public const string GREEN = "green";
  public const string PURPLE = "purple";
  public const string TAN = "tan";

  /// <summary>
  /// Holds each constant once, in declaration order; string comparison is case-sensitive, so "Red"
  /// is not in the list while "red" is.
  /// </summary>
  protected static List<string> validColors = new List<string>{BLACK, 
                                                              WHITE, 
                                                              GRAY, 
                                                              RED, 
                                                              YELLOW, 
                                                              BLUE,
                                                              BROWN,
                                                              ORANGE,
                                                              GREEN,
                                                              PURPLE,
                                                              TAN};
  /// <summary>
  /// Returns the shared list itself, not a copy, so anything a caller adds or removes changes the
  /// set for every later caller.
  /// </summary>
  public static List<string> ValidColors()
  {
    return validColors;
  }
}
