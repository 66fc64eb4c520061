/*
 * Pulls design inspirations from the server, through the library singleton, in server pages that
 * each span several client pages. It also builds the brand and usage filters for them. The base
 * class decides which server page to request and splits the reply into cached client pages; this
 * class only supplies the request and the filters.
 */
using UnityEngine;
using System.Collections.Generic;
using IO.Swagger.Model;

public class DesignInspirationPagedDataSource : AbstractServerBackedPageableDataSource<DesignInspiration, DesignInspirationsAPIResult>{
    public DesignInspirationPagedDataSource( int clientPageSize, int serverPageSizeMultiple = 3) : base( clientPageSize, serverPageSizeMultiple){
        Debug.Log("Created your DesignInspirationPagedDataSource - you should now set criteria and then you can start using it to get data.");
    }

    protected PageableDesignInspirationCriteria DesignInspirationCriteria{
        get{
            return Criteria as PageableDesignInspirationCriteria;
        }
    }

    #region AbstractServerBackedPageableDataSource<DesignInspiration, DesignInspirationsAPIResult>

    protected override PagedDataSet<DesignInspiration, DesignInspirationsAPIResult> GetLibraryPage(int serverPageNum)
    {
        // ServerPageSize is clientPageSize times serverPageSizeMultiple. Example: clientPageSize
        // 10 with the default multiple 3 asks for 30 items, and client page 4 maps to server page
        // floor(40/30)+1 = 2.
        return Singleton<GenieDataLibrary>.Instance.GetDesignInspirationPage( DesignInspirationCriteria, serverPageNum, ServerPageSize);
    }

    #endregion


    public override PageableDataFilters GetFilters(){
        if( !Singleton<GenieDataLibrary>.Instance.IsAvailable() ){
            return DefaultFilters();
        }

        PageableDataFilters newFilters = new PageableDataFilters();
        // Get all brands from server
        List<Brand> allBrands = GetAllBrands();

        // Create FilterDef for each
        List<PageableDataFilterDefinition> brandFilters = new List<PageableDataFilterDefinition>();
        bool allowHiddenBrands = Singleton<ServiceConfiguration>.Instance.AllowHiddenTreatments();
        foreach( Brand brand in allBrands){
            // A brand with no IsVisible value counts as visible. Hidden brands are kept only when
            // the service configuration allows hidden treatments.
            if( !allowHiddenBrands && !brand.IsVisible.GetValueOrDefault(true) )
                continue;
            
            FileItem icon = brand.Logo != null ? brand.Logo.Thumbnail : null; 
            brandFilters.Add(new PageableDataFilterDefinition(brand.FriendlyName, new List<string>{brand.Id}, icon));
        }

        // This literal, and "usage" below, equal the criteria keys CRITERIA_BRAND_KEY and
        // CRITERIA_USAGE_KEY.
        newFilters.SetFiltersForKey("brand", brandFilters);

        List<PageableDataFilterDefinition> usageFilters = new List<PageableDataFilterDefinition>{
            new PageableDataFilterDefinition("Kitchen", new List<string>{"kitchen"}),
            new PageableDataFilterDefinition("Bathroom", new List<string>{"bathroom"}),
            new PageableDataFilterDefinition("Living Room", new List<string>{"living_room"})
        };
        newFilters.SetFiltersForKey("usage", usageFilters);
        return newFilters;
    }

    private PageableDataFilters DefaultFilters(){
        PageableDataFilters defaultFilters = new PageableDataFilters();
        return defaultFilters;
    }
}
