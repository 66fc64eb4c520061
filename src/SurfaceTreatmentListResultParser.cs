using System.Collections.Generic;
using UnityEngine;
using IO.Swagger.Model;

/// <summary>
/// Parser for design surface treatment results from server for auth routes- which are not paged.
/// Parses implementers of IListResultParser interface.
/// </summary>
public class SurfaceTreatmentListResultParser : IListResultParser<SurfaceTreatment, SurfaceTreatmentsListAPIResult>
{
	// Standard default constructor.
	public SurfaceTreatmentListResultParser()
	{
	}
	// Gets list of data objects from result set.
	public List<SurfaceTreatment> GetDataList(SurfaceTreatmentsListAPIResult source)
	{
		// These routes are not paged, so the whole list comes from Entities; a missing Error
		// object or nonzero code yields null.
		if(source == null || source.Error == null || source.Error.Code != 0)
		{
			UnityEngine.Debug.LogError("Attempt to get SurfaceTreatment list from a null source or source that had errors!");
			return null;
		}
		return source.Entities;
	}
}
