/*
 * Pageable product source that fetches server pages through GenieDataLibrary using the current
 * product criteria, and builds the filter options a UI can offer. Filters come under four keys,
 * brand, suitability, color and finish, each holding definitions that pair a label and optional
 * thumbnail with the values that option stands for.
 */
using System.Collections.Generic;
using UnityEngine;
using IO.Swagger.Model;

public class ProductPagedDataSource : AbstractServerBackedPageableDataSource<Product, ProductsAPIResult>
{
    public ProductPagedDataSource(int clientPageSize, int serverPageSizeMultiple = 3) : base(clientPageSize, serverPageSizeMultiple)
    {
        Debug.Log("Creating a surface treatment server back page source");
    }

    /// <summary>
    /// Null when Criteria is not a PageableProductCriteria, since this is a plain as-cast.
    /// </summary>
    protected PageableProductCriteria ProductCriteria
    {
        get
        {
            return Criteria as PageableProductCriteria;
        }
    }

    protected override PagedDataSet<Product,ProductsAPIResult> GetLibraryPage(int serverPageNum)
    {
        return GenieDataLibrary.Instance.GetProductPage(ProductCriteria, serverPageNum, ServerPageSize);
    }

    public override PageableDataFilters GetFilters()
    {
        // Create filter keys
        var filters = new PageableDataFilters();

        // add brand filters
        var brands = GetAllBrands();

        List<PageableDataFilterDefinition> brandFilters = new List<PageableDataFilterDefinition>();

        // When this returns true, brands flagged invisible are listed too; otherwise they are
        // skipped. A brand whose IsVisible is unset counts as visible.
        var surfaceFilterSubstrings = ServiceConfiguration.Instance.AllowHiddenTreatments();

        foreach (var brand in brands)
        {
            if (!surfaceFilterSubstrings)
            {
                if (!brand.IsVisible.GetValueOrDefault(true))
                {
                    continue;
                }
            }
            FileItem thumb = brand.Logo != null ? brand.Logo.Thumbnail : null;
            brandFilters.Add( new PageableDataFilterDefinition(brand.FriendlyName, new List<string>() {brand.Id}, thumb));
        }

        filters.SetFiltersForKey("brand", brandFilters);
        
        List<PageableDataFilterDefinition> suitabilityFilters = new List<PageableDataFilterDefinition>();
        // Labels differ from values here: the "Both" option filters on "all".
        suitabilityFilters.Add(new PageableDataFilterDefinition("Both", new List<string>() {"all"}, null));
        suitabilityFilters.Add(new PageableDataFilterDefinition("Indoor", new List<string>() {"indoor"}, null));
        suitabilityFilters.Add(new PageableDataFilterDefinition("Outdoor", new List<string>() {"outdoor"}, null));
        filters.SetFiltersForKey("suitability",suitabilityFilters);

        var colorStrings = ColorEnumStrings.ValidColors();
        List<PageableDataFilterDefinition> colorFilters = new List<PageableDataFilterDefinition>();
        foreach(var colorString in colorStrings)
        {
            // Each valid color string serves as both label and value.
            colorFilters.Add(new PageableDataFilterDefinition(colorString, new List<string>() {colorString}, null));
        }

        filters.SetFiltersForKey("color",colorFilters);


        var allSubstanceConfigs = GenieDataLibrary.Instance.AllSubstanceConfigs();

        // Groups substance configs by UserFriendlyName so configs sharing a name show up as one
        // finish option carrying all their ids; the thumbnail comes from the first config seen
        // with that name. Example: configs x and y both named Matte give one option Matte with
        // values [x, y].
        Dictionary<string, PageableDataFilterDefinition> sCCollectedMap = new Dictionary<string, PageableDataFilterDefinition>();
        foreach (var sC in allSubstanceConfigs)
        {
            if (sCCollectedMap.ContainsKey(sC.UserFriendlyName))
            {
                sCCollectedMap[sC.UserFriendlyName].AddValue(sC.Id);
            }
            else
            {
                FileItem thumb = sC.IconBitmap != null ? sC.IconBitmap.Image : null;

                sCCollectedMap.Add(sC.UserFriendlyName, new PageableDataFilterDefinition(sC.UserFriendlyName, new List<string>() {sC.Id}, thumb));
            }
        }
        List<PageableDataFilterDefinition> finishFilters = new List<PageableDataFilterDefinition>();
        foreach (var pair in sCCollectedMap)
        {
            finishFilters.Add(pair.Value);
        }

        filters.SetFiltersForKey("finish", finishFilters);
        
        return filters;
    }
}
