using System.Collections.Generic;
using UnityEngine;
using IO.Swagger.Model;

/// <summary>
/// Parser for design Tile Pattern results from server.
/// Parses implementers of IListResultParser interface.
/// </summary>
public class TilePatternResultParser : IListResultParser<TilePattern, TilePatternsAPIResult>
{
	// Standard default constructor.
	public TilePatternResultParser()
	{
	}
	// Gets list of data objects from result set.
	public List<TilePattern> GetDataList(TilePatternsAPIResult source)
	{
		// A missing Error object counts as failure; only code 0 passes, and failure yields null
		// rather than an empty list.
		if(source == null || source.Error == null || source.Error.Code != 0)
		{
			UnityEngine.Debug.LogError("Attempt to get TilePatterns list from a null source or source that had errors!");
			return null;
		}
		return source.TilePatterns;
	}
}
