using System.Collections.Generic;
using UnityEngine;
using IO.Swagger.Model;
/// <summary>
/// Parser for design product results from server.
/// Parses implementors of IListResultParser interface.
/// </summary>
public class ProductListResultParser : IListResultParser<Product, ProductsListAPIResult>
{
	// Standard default constructor.
	public ProductListResultParser()
	{
		
	}

	// Gets list of data objects from result set.
	public List<Product> GetDataList(ProductsListAPIResult source)
	{
		if(source == null || source.Error == null || source.Error.Code != 0)
		{
			UnityEngine.Debug.LogError("Attempt to get Product list from a null source or source that had errors!");
			return null;
		}
		
		// Treatments come first, then room objects, in server order.
		List<Product> tmp = new List<Product>();
		
		if(source.Treatments != null && source.Treatments.Count > 0)
		{
			foreach(SurfaceTreatment treat in source.Treatments)
			{
				// Counter and area rug treatments are left out; all room objects are kept.
				if(treat.Category == "counter" || treat.Category == "arearug")
					continue;
				tmp.Add(treat);
			}
		}
		
		if(source.RoomObjects != null && source.RoomObjects.Count > 0)
		{
			foreach(RoomObjectDefinition adp in source.RoomObjects)
			{
				tmp.Add(adp);
			}
		}
		return tmp;
	}
}
