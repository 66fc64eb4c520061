using System.Collections.Generic;
using UnityEngine;
using IO.Swagger.Model;

/// <summary>
/// Parser for design Manufacturer results from server.
/// Parses implementors of IListResultParser interface.
/// </summary>
public class ManufacturerResultParser : IListResultParser<Manufacturer, ManufacturersAPIResult>
{
	// Standard default constructor.
	public ManufacturerResultParser()
	{
	}
	// Gets list of data objects from result set.
	public List<Manufacturer> GetDataList(ManufacturersAPIResult source)
	{
		// A missing Error object counts as failure; only code 0 passes, and failure yields null
		// rather than an empty list.
		if(source == null || source.Error == null || source.Error.Code != 0)
		{
			UnityEngine.Debug.LogError("Attempt to get manufacturers list from a null source or source that had errors!");
			return null;
		}
		return source.Manufacturers;
	}
}
