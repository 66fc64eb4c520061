/*
 * Defines one contract for reading a list of T out of a server result of type U, with one parser
 * class per result type. Each parser here accepts a result only when it is non-null and has an
 * Error whose Code is 0. Anything else is logged and yields null, so callers must treat null as
 * failure and keep it apart from an empty list.
 */
using System.Collections.Generic;
using IO.Swagger.Model;
using UnityEngine;

// Reads a list of objects out of a server result.
public interface IListResultParser<T, U>
{
  List<T> GetDataList(U source);
}

// For results that return a list of objects
public class BrandResultParser : IListResultParser<Brand, BrandsAPIResult>
{
  public List<Brand> GetDataList(BrandsAPIResult source)
  {
    if (source == null || source.Error == null || source.Error.Code != 0)
    {
      Debug.LogError("Attempt to get brand list from a null source or source that had errors!");
      return null;
    }
    return source.Brands;
  }
}

// For results that return a list of objects
public class CollectionResultParser : IListResultParser<Collection, CollectionsAPIResult>
{
  public List<Collection> GetDataList(CollectionsAPIResult source)
  {
    if (source == null || source.Error == null || source.Error.Code != 0)
    {
      Debug.LogError("Attempt to get collection list from a null source or source that had errors!");
      return null;
    }
    return source.Collections;
  }
}

/// <summary>
/// Reads the Entities field, where the two parsers above read named Brands and Collections lists.
/// </summary>
public class DesignInspirationListResultParser : IListResultParser<DesignInspiration, DesignInspirationsListAPIResult>
{
  public List<DesignInspiration> GetDataList(DesignInspirationsListAPIResult source)
  {
    if (source == null || source.Error == null || source.Error.Code != 0)
    {
      Debug.LogError("Attempt to get DesignInspiration list from a null source or source that had errors!");
      return null;
    }
    return source.Entities;
  }
}
