/*
 * Serves favorite products from the local library singleton as client-sized pages and builds the
 * filter choices for them. When the library is available, filters come from the favorites
 * themselves: one per distinct brand, suitability and color, and one per finish name. Otherwise,
 * DefaultFilters builds them from all brands, preset suitabilities and colors, and all substance
 * configs. FetchPage applies the current product criteria to the favorites and caches every
 * resulting client page at once.
 */
using UnityEngine;
using System.Collections.Generic;
using IO.Swagger.Model;

public class ProductFavoritesDataSource : AbstractPageableDataSource<Product>{
    public ProductFavoritesDataSource( int clientPageSize): base( clientPageSize){
        Debug.Log("Created your ProductFavoritesDataSource - you should now set criteria and then you can start using it to get data.");
    }

    protected PageableProductCriteria ProductCriteria{
        get{
            // The as cast gives null when Criteria holds a different criteria type.
            return Criteria as PageableProductCriteria;
        }
    }

    public override PageableDataFilters GetFilters(){
        if( !Singleton<GenieDataLibrary>.Instance.IsAvailable() ){
            return DefaultFilters();
        }

        // An empty ProductFilter is passed rather than the current criteria, so the choices do not
        // narrow as criteria are set.
        List<Product> products = Singleton<GenieDataLibrary>.Instance.GetFavoriteProducts(new ProductFilter());

        PageableDataFilters newFilters = new PageableDataFilters();
        List<Brand> encounteredBrands = new List<Brand>();
        List<PageableDataFilterDefinition> brandFilters = new List<PageableDataFilterDefinition>();
        Dictionary<string, PageableDataFilterDefinition> finishFilters = new Dictionary<string, PageableDataFilterDefinition>();

        // Additional filter types
        List<string> encounteredSuitabilities = new List<string>();
        List<PageableDataFilterDefinition> suitabilityFilters = new List<PageableDataFilterDefinition>();

        List<string> encounteredColors = new List<string>();
        List<PageableDataFilterDefinition> colorFilters = new List<PageableDataFilterDefinition>();

        // Get all the 'extra' filters
        foreach( Product product in products){
            Brand brand = product.GetBrand();
            // Brands are deduplicated with List.Contains, which uses Brand's own equality. Each
            // new brand becomes a filter whose single value is its id.
            if( !encounteredBrands.Contains(brand)){
                encounteredBrands.Add(brand);
                brandFilters.Add(new PageableDataFilterDefinition(brand.FriendlyName, new List<string>{brand.Id}));
            }

            // Suitability and color strings serve as both name and value. Exact string comparison
            // decides what counts as a duplicate.
            if( !encounteredSuitabilities.Contains(product.Suitability )){
                encounteredSuitabilities.Add(product.Suitability);
                suitabilityFilters.Add(new PageableDataFilterDefinition(product.Suitability, new List<string>{product.Suitability}));
            }
            if( !encounteredColors.Contains(product.Color )){
                encounteredColors.Add(product.Color);
                colorFilters.Add(new PageableDataFilterDefinition(product.Color, new List<string>{product.Color}));
            }


            // Need to add multiple finishes from this
            if( product.SubstanceConfigIds != null){
                List<SubstanceConfig> finishes = product.SupportedSubstanceConfigs();
                foreach( SubstanceConfig finish in finishes){
                    // Finishes that share a UserFriendlyName merge into one definition. For
                    // example, two configs with that name and ids x and y give one filter with
                    // values [x, y]. The first config seen supplies the icon.
                    if( finishFilters.ContainsKey(finish.UserFriendlyName)){
                        // Already have an element for this
                        finishFilters[finish.UserFriendlyName].AddValue(finish.Id);
                    } else {
                        FileItem icon = finish.IconBitmap != null ? finish.IconBitmap.Image : null; 
                        finishFilters.Add(finish.UserFriendlyName, new PageableDataFilterDefinition(finish.UserFriendlyName, new List<string>{finish.Id}, icon));
                    }
                }
            }
        }

        List<PageableDataFilterDefinition> allFinishes = new List<PageableDataFilterDefinition>();
        // The dictionary values are copied into a list because SetFiltersForKey takes a list.
        foreach( KeyValuePair<string, PageableDataFilterDefinition> entry in finishFilters ){
            allFinishes.Add(entry.Value);
        }

        // These keys match the PageableProductCriteria constants for finish, brand, suitability
        // and color.
        newFilters.SetFiltersForKey("finish",allFinishes );
        newFilters.SetFiltersForKey("brand",brandFilters);

        newFilters.SetFiltersForKey("suitability",suitabilityFilters);
        newFilters.SetFiltersForKey("color",colorFilters);
        return newFilters;
    }

    private PageableDataFilters DefaultFilters(){
        PageableDataFilters defaultFilters = new PageableDataFilters();

        // Get all brands from server
        List<Brand> allBrands = Singleton<GenieDataLibrary>.Instance.AllBrands();
    
        // Create FilterDef for each
        List<PageableDataFilterDefinition> brandFilters = new List<PageableDataFilterDefinition>();
        foreach( Brand brand in allBrands){
            // Here brand filters carry the logo thumbnail as their icon when a logo exists, unlike
            // the favorites-based brand filters.
            FileItem icon = brand.Logo != null ? brand.Logo.Thumbnail : null; 
            brandFilters.Add(new PageableDataFilterDefinition(brand.FriendlyName, new List<string>{brand.Id}, icon));
        }

        defaultFilters.SetFiltersForKey("brand", brandFilters);

        // Suitability
        List<PageableDataFilterDefinition> suitabilityFilters ;
        // The Both choice sends the single value "all" rather than a list of both suitabilities.
        List<PageableDataFilterDefinition> presetSuitabilities = new List<PageableDataFilterDefinition>{
            new PageableDataFilterDefinition("Both", new List<string>{"all"}),
            new PageableDataFilterDefinition("Indoor", new List<string>{"indoor"}),
            new PageableDataFilterDefinition("Outdoor", new List<string>{"outdoor"}),
        };

        suitabilityFilters = presetSuitabilities;

        defaultFilters.SetFiltersForKey("suitability", suitabilityFilters);


        // Colors


        List<string> presetColors = ColorEnumStrings.ValidColors();
        List<PageableDataFilterDefinition> colorFilters = new List<PageableDataFilterDefinition>();

        // Each valid color string is both the display name and the value.
        foreach( string color in presetColors){
            colorFilters.Add(new PageableDataFilterDefinition(color, new List<string>{color}) );
        }
        defaultFilters.SetFiltersForKey("color", colorFilters);

        //// Finishes
        List<SubstanceConfig> allFinishes = Singleton<GenieDataLibrary>.Instance.AllSubstanceConfigs();

        Dictionary<string, PageableDataFilterDefinition> finishFilters = new Dictionary<string, PageableDataFilterDefinition>();
        foreach( SubstanceConfig finish in allFinishes){
            // Uses the same grouping by UserFriendlyName as GetFilters, but over every substance
            // config instead of favorites only.
            if( finishFilters.ContainsKey(finish.UserFriendlyName)){
                // Already have an element for this
                finishFilters[finish.UserFriendlyName].AddValue(finish.Id);
            } else {
                FileItem icon = finish.IconBitmap != null ? finish.IconBitmap.Image : null; 
                finishFilters.Add(finish.UserFriendlyName, new PageableDataFilterDefinition(finish.UserFriendlyName, new List<string>{finish.Id}, icon));
            }
        }

        List<PageableDataFilterDefinition> trueFinishFilters = new List<PageableDataFilterDefinition>();
        foreach( KeyValuePair<string, PageableDataFilterDefinition> entry in finishFilters ){
            trueFinishFilters.Add(entry.Value);
        }

        defaultFilters.SetFiltersForKey("finish",trueFinishFilters );

        return defaultFilters;
    }

    protected override void FetchPage(int page){
        if( !Singleton<GenieDataLibrary>.Instance.IsAvailable() ){
            Debug.LogWarning("Asking for page of treatments, but library never loaded. Maybe nerver connected to internet?");
            // Caches an empty list under the requested index with a page count of zero.
            CachePage(page, new List<Product>(), 0);
            return;
        }

        List<Product> products = Singleton<GenieDataLibrary>.Instance.GetFavoriteProducts(ProductCriteria.CriteriaToProductFilter());

        // With no results, the requested page is cached empty. The loop below then adds nothing.
        if( products.Count == 0 ){
            Debug.Log("Your query returned nothing");
            CachePage(page, new List<Product>(), 0);
        }

        // Rounding up means a partial last page still counts as a page.
        int totalPageCount = Mathf.CeilToInt(  ((float) products.Count) / clientPageSize ); // might have to be a float.
        List<Product> tempClientPage = new List<Product>();
        int pageNum = 0;
        int count = 1;
        // The requested index matters only in the empty cases; otherwise pages are cached from 0.
        // Example: 7 products with clientPageSize 3 give totalPageCount 3. Count reaches 3 and 6
        // to cache pages 0 and 1, and the last product is cached as page 2.
        for( int i = 0; i < products.Count; i++ ){
            tempClientPage.Add(products[i]);
            if( count % clientPageSize == 0 ){
                CachePage(pageNum, tempClientPage, totalPageCount);
                pageNum++;
                tempClientPage = new List<Product>();
            }
            count++;
        }
        if( tempClientPage.Count > 0 ){
            CachePage(pageNum, tempClientPage, totalPageCount);
        }
    }
}
