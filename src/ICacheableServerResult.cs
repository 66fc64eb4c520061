using UnityEngine;
using IO.Swagger.Model;
/// <summary>
/// Basic Genie Server API interface.
/// Server API result data that we can load locally from JSON for standalone mode as well as cache for server usage.
/// </summary>
public class ICacheableServerResult
{
    // Standard default constructor.
    public ICacheableServerResult()
	{
	}

}
