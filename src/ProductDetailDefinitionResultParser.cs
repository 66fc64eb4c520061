using System.Collections.Generic;
using UnityEngine;
using IO.Swagger.Model;
/// <summary>
/// Parser for design product detail definition results from server.
/// Parses implementors of IListResultParser interface.
/// </summary>
public class ProductDetailDefinitionResultParser : IListResultParser<ProductDetailDefinitionSet, ProductDetailDefinitionAPIResult>
{
	// Standard default constructor.
	public ProductDetailDefinitionResultParser()
	{		
	}

	// Gets list of data objects from result set.
	public List<ProductDetailDefinitionSet> GetDataList(ProductDetailDefinitionAPIResult source)
	{
		// A missing Error object counts as failure; only code 0 passes, and failure yields null
		// rather than an empty list.
		if(source == null || source.Error == null || source.Error.Code != 0)
		{
			UnityEngine.Debug.LogError("Attempt to get ProductDetailDefinitionSet list from a null source " +
			                           "or source that had errors!");
			return null;
		}
		return source.DetailSets;
	}
}
