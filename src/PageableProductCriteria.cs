/*
 * Holds product search criteria under the category, brand, finish, color and suitability keys. It
 * converts them either into a server form or into a ProductFilter for the local library. Criteria
 * keys differ from the form field names; notably, finish values are sent as substanceConfigs.
 */
using System.Collections.Generic;
using UnityEngine;

public class PageableProductCriteria : BasePageableDataCriteria
{
    public PageableProductCriteria() 
    {
    }

    public const string CRITERIA_CATEGORY_KEY = "category";
    public const string CRITERIA_FINISH_KEY = "finish";
    public const string CRITERIA_COLOR_KEY = "color";
    public const string CRITERIA_SUITABILITY_KEY = "suitability";
    public const string API_PARAM_COLORS = "colors";
    public const string API_PARAM_SUBSTANCE_CONFIGS = "substanceConfigs";
    public const string API_PARAM_SUITABILITY = "suitability";
    public const string API_PARAM_CATEGORIES = "categories";


    #region BasePageableDataCriteria

    public WWWForm CriteriaToForm()
    {
        WWWForm form = new WWWForm();

        // Each key that is present adds its values as repeated name[] fields. Absent keys add
        // nothing, so empty criteria give an empty form.
        AddToForm(CRITERIA_CATEGORY_KEY, API_PARAM_CATEGORIES, ref form);
        AddToForm(CRITERIA_BRAND_KEY, API_PARAM_BRANDS, ref form);
        AddToForm(CRITERIA_FINISH_KEY, API_PARAM_SUBSTANCE_CONFIGS, ref form);
        AddToForm(CRITERIA_COLOR_KEY, API_PARAM_COLORS, ref form);
        AddToForm(CRITERIA_SUITABILITY_KEY, API_PARAM_SUITABILITY, ref form);

        return form;
    }

    #endregion

    public ProductFilter CriteriaToProductFilter()
    {
        List<ProductCategory.Category> categoryEnums = null;
        if (Criteria.ContainsKey(CRITERIA_CATEGORY_KEY))
        {
            // Special format for setting array queries
            categoryEnums = new List<ProductCategory.Category>();
            foreach (string categoryEnumStr in Criteria[CRITERIA_CATEGORY_KEY])
            {
                // Category strings are converted through ProductCategory.EnumForString. Absent
                // keys leave their argument null rather than an empty list.
                categoryEnums.Add(ProductCategory.EnumForString(categoryEnumStr));
            }
        }
        List<string> brandIds = Criteria.ContainsKey(CRITERIA_BRAND_KEY) ? Criteria[CRITERIA_BRAND_KEY] : null;
        List<string> substanceConfigIds = Criteria.ContainsKey(CRITERIA_FINISH_KEY) ? Criteria[CRITERIA_FINISH_KEY] : null;
        List<string> colors = Criteria.ContainsKey(CRITERIA_COLOR_KEY) ? Criteria[CRITERIA_COLOR_KEY] : null;
        List<string> suitabilities = Criteria.ContainsKey(CRITERIA_SUITABILITY_KEY) ? Criteria[CRITERIA_SUITABILITY_KEY] : null;
        // The argument order differs from the field order above: colors and suitabilities come
        // before the finish ids.
        return new ProductFilter(categoryEnums, brandIds, colors, suitabilities, substanceConfigIds);
    }

    public override string ToString()
    {
        string debugLine = "Criteria: ";

        // Each key that is set is written as key(values); with values back to back, e.g.
        // "Criteria: color(red); ".
        AddCriteriaToString(CRITERIA_CATEGORY_KEY, ref debugLine);
        AddCriteriaToString(CRITERIA_BRAND_KEY, ref debugLine);
        AddCriteriaToString(CRITERIA_SUITABILITY_KEY, ref debugLine);
        AddCriteriaToString(CRITERIA_COLOR_KEY, ref debugLine);
        AddCriteriaToString(CRITERIA_FINISH_KEY, ref debugLine);

        return debugLine;
    }
}
