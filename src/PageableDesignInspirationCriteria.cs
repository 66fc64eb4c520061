/*
 * Holds design inspiration search criteria under the usage and brand keys. It turns them into
 * either a form for the server or a filter for the local library.
 */
using System.Collections.Generic;
using UnityEngine;

public class PageableDesignInspirationCriteria : BasePageableDataCriteria
{
    public PageableDesignInspirationCriteria() 
    {
    }

    public const string CRITERIA_USAGE_KEY = "usage";
    public const string API_PARAM_USAGES = "usages";


    #region BasePageableDataCriteria

    public WWWForm CriteriaToForm()
    {
        WWWForm form = new WWWForm();
        // Each value becomes a repeated usages[] or brands[] field. Keys that are not set add
        // nothing.
        AddToForm(CRITERIA_USAGE_KEY, API_PARAM_USAGES, ref form);
        AddToForm(CRITERIA_BRAND_KEY, API_PARAM_BRANDS, ref form);

        return form;
    }

    #endregion

    public DesignInspirationFilter CriteriaToDesignInspirationFilter()
    {
        List<string> usages = Criteria.ContainsKey(CRITERIA_USAGE_KEY) ? Criteria[CRITERIA_USAGE_KEY] : null;
        List<string> brandIds = Criteria.ContainsKey(CRITERIA_BRAND_KEY) ? Criteria[CRITERIA_BRAND_KEY] : null;
        List<IO.Swagger.Model.Brand> brands = null;
        // Brand ids the library cannot resolve are dropped. With no brand criteria, or an empty
        // list, the filter gets null brands.
        if (brandIds != null && brandIds.Count > 0)
        {
            brands = new List<IO.Swagger.Model.Brand>();
            foreach (string brandId in brandIds)
            {
                var item = Singleton<GenieDataLibrary>.Instance.GetBrand(brandId);
                if (item != null)
                    brands.Add(item);
            }
        }

        return new DesignInspirationFilter(usages, brands);
    }

    public override string ToString()
    {
        // Values sit back to back inside each key's parentheses, e.g. "DI Criteria:
        // usage(kitchen); ".
        string debugLine = "DI Criteria: ";

        AddCriteriaToString(CRITERIA_USAGE_KEY, ref debugLine);
        AddCriteriaToString(CRITERIA_BRAND_KEY, ref debugLine);

        return debugLine;
    }
}
