using System;
using System.Collections.Generic;
using IO.Swagger.Api;
using IO.Swagger.Model;

/// <summary>
/// Parser for design product results from server.
/// Parses implementers of IPageResultParser interface.
/// </summary>
public class ProductPagedResultParser : IPageResultParser<Product, ProductsAPIResult>, IListResultParser<Product, ProductsAPIResult>
{
	// Standard default constructor.
	public ProductPagedResultParser()
	{
		
	}
	
	// Returns default page size for this result format.
	public int GetPageSize(ProductsAPIResult source)
	{
		// Every paging getter returns 0 both for a rejected source and for a missing field.
		if(SourceOK(source) == false)
			return 0;

		return source.PerPage.GetValueOrDefault(0);
	}

	// Returns page number for this result format.
	public int GetPageNumber(ProductsAPIResult source)
	{
		if(SourceOK(source) == false)
			return 0;

		return source.CurrentPage.GetValueOrDefault(0);
	}
	
	// Returns total number of items for this result format.
	public int GetTotalItems(ProductsAPIResult source)
	{
		if(SourceOK(source) == false)
			return 0;

		return source.Total.GetValueOrDefault(0);
	}
	// Returns the last page for this result format.
	public int GetLastPage(ProductsAPIResult source)
	{
		if(SourceOK(source) == false)
			return 0;

		return source.LastPage.GetValueOrDefault(0);
	}
	// Gets list of data objects from result set.
	public List<Product> GetDataList(ProductsAPIResult source)
	{
		// Gives null, not an empty list, for a rejected source or missing Data.
		if(SourceOK(source) == false)
			return null;

		if(source.Data == null)
			return null;
			
		List<Product> tmp = new List<Product>();
		
		if(source.Data.Treatments != null && source.Data.Treatments.Count > 0)
		{
			foreach(SurfaceTreatment treat in source.Data.Treatments)
			{
				// Counter and area rug treatments are left out; all room objects are kept.
				if(treat.Category == "counter" || treat.Category == "arearug")
					continue;
				tmp.Add(treat);
			}
		}
		
		if(source.Data.RoomObjects != null && source.Data.RoomObjects.Count > 0)
		{
			foreach(RoomObjectDefinition adp in source.Data.RoomObjects)
			{
				tmp.Add(adp);
			}
		}
		
		// Treatments and room objects end up mixed, ordered by FriendlyName with culture-sensitive
		// CompareTo.
		tmp.Sort(delegate(Product x, Product y)
		{
			return x.FriendlyName.CompareTo(y.FriendlyName);
		});
		
		return tmp;
	}
		
	// Special error check added for this type (since some errors may come back as 200 header with an error object in the return.)
	private bool SourceOK(ProductsAPIResult source)
	{
		// Errors may arrive with a success status, so the body's Error must be present with code
		// 0.
		if(source == null || source.Error == null || source.Error.Code != 0)
		{
			UnityEngine.Debug.LogError("Attempt to get Products list from a null source or source that had errors!");
			return false;
		}
		return true;
	}
}
