using System.Collections.Generic;
using IO.Swagger.Api;
using IO.Swagger.Model;

/// <summary>
/// Parser for design inspiration list results from server.
/// Parses implementors of IPageResultParser interface.
/// </summary>
public class DesignInspirationPagedResultParser : IPageResultParser<DesignInspiration, DesignInspirationsAPIResult>, IListResultParser<DesignInspiration, DesignInspirationsAPIResult>
{
	// Standard default constructor.
	public DesignInspirationPagedResultParser()
	{
		
	}
	
	// Returns default page size for this result format.
	public int GetPageSize(DesignInspirationsAPIResult source)
	{
		// Every paging getter returns 0 both for a rejected source and for a missing field.
		if(SourceOK(source) == false)
			return 0;

		return source.PerPage.GetValueOrDefault(0);
	}

	// Returns page number for this result format.
	public int GetPageNumber(DesignInspirationsAPIResult source)
	{
		if(SourceOK(source) == false)
			return 0;

		return source.CurrentPage.GetValueOrDefault(0);
	}
	
	// Returns total number of items for this result format.
	public int GetTotalItems(DesignInspirationsAPIResult source)
	{
		if(SourceOK(source) == false)
			return 0;

		return source.Total.GetValueOrDefault(0);
	}

	// Returns the last page for this result format.
	public int GetLastPage(DesignInspirationsAPIResult source)
	{
		if(SourceOK(source) == false)
			return 0;

		return source.LastPage.GetValueOrDefault(0);
	}

	// Gets list of data objects from result set.
	public List<DesignInspiration> GetDataList(DesignInspirationsAPIResult source)
	{
		// Gives null, not an empty list, for a rejected source or missing Data.
		if(SourceOK(source) == false)
			return null;

		if(source.Data == null)
			return null;

		return source.Data.Inspirations;
	}
		
	// Special error check added for this type (since some errors may come back as 200 header with an error object in the return.)
	private bool SourceOK(DesignInspirationsAPIResult source)
	{
		// Errors may arrive with a success status, so the body's Error must be present with code
		// 0.
		if(source == null || source.Error == null || source.Error.Code != 0)
		{
			UnityEngine.Debug.LogError("Attempt to get Design Inspirations list from a null source or source that had errors!");
			return false;
		}
		return true;
	}
}
