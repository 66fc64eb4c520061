/*
 * Pulls the AppClient out of a server result, logging an error and returning null unless the
 * result carries an Error whose Code is 0.
 */
using IO.Swagger.Model;
using UnityEngine;

// For results that return a single object only
public class AppClientResultParser : IObjectResultParser<AppClient, AppClientAPIResult>
{
  public AppClient GetDataObject(AppClientAPIResult source)
  {
    if (source == null || source.Error == null || source.Error.Code != 0)
    {
      Debug.LogError("Attempt to get app client from a null source or source that had errors!");
      return null;
    }
    return source.AppClient;
  }
}
