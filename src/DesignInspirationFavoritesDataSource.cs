/*
 * Serves favorite design inspirations from the local library singleton as client-sized pages,
 * without fetching from the server. GetFilters offers one usage filter per distinct usage found
 * among the favorites. FetchPage applies the current criteria, splits the whole result into pages
 * and caches every one of them in one pass. When the library is not available, both methods fall
 * back to empty results.
 */
using UnityEngine;
using System.Collections.Generic;
using IO.Swagger.Model;

public class DesignInspirationFavoritesDataSource : AbstractPageableDataSource<DesignInspiration>{
    public DesignInspirationFavoritesDataSource(int clientPageSize): base( clientPageSize){
        Debug.Log("Created your DesignInspirationFavoritesDataSource - you should now set criteria and then you can start using it to get data.");
    }

    public override PageableDataFilters GetFilters(){
        if( !Singleton<GenieDataLibrary>.Instance.IsAvailable() ){
            return DefaultFilters();
        }

        List<DesignInspiration> inspirations = Singleton<GenieDataLibrary>.Instance.GetFavoriteInspirations(new DesignInspirationFilter());

        PageableDataFilters newFilters = new PageableDataFilters();
        List<string> encounteredUsages = new List<string>();
        List<PageableDataFilterDefinition> finishFilters = new List<PageableDataFilterDefinition>();
        // Get all the 'extra' filters
        foreach( DesignInspiration inspiration in inspirations){
            // Usages are compared as exact strings, so a different spelling or case gives a
            // separate filter. Each definition uses the usage as both its name and its single
            // value.
            if( !encounteredUsages.Contains(inspiration.Usage )){
                encounteredUsages.Add(inspiration.Usage);
                finishFilters.Add(new PageableDataFilterDefinition(inspiration.Usage, new List<string>{inspiration.Usage}));
            }
        }

        newFilters.SetFiltersForKey(PageableDesignInspirationCriteria.CRITERIA_USAGE_KEY,finishFilters);
        return newFilters;
    }

    private PageableDataFilters DefaultFilters(){
        PageableDataFilters defaultFilters = new PageableDataFilters();
        return defaultFilters;
    }

    protected PageableDesignInspirationCriteria DesignInspirationCriteria{
        get{
            // The as cast gives null when Criteria holds a different criteria type.
            return Criteria as PageableDesignInspirationCriteria;
        }
    }

    protected override void FetchPage(int page){
        if( !Singleton<GenieDataLibrary>.Instance.IsAvailable() ){
            Debug.LogWarning("Asking for page of inspirations, but library never loaded. Maybe nerver connected to internet?");
            // Caches an empty list under the requested index with a page count of zero.
            CachePage(page, new List<DesignInspiration>(), 0);
            return;
        }

        List<DesignInspiration> inspirations = Singleton<GenieDataLibrary>.Instance.GetFavoriteInspirations( DesignInspirationCriteria.CriteriaToDesignInspirationFilter());

        // With no results, the requested page is cached empty. The loop below then adds nothing,
        // so nothing else is cached.
        if( inspirations.Count == 0 ){
            Debug.Log("Your query returned nothing");
            CachePage(page, new List<DesignInspiration>(), 0);
        }

        int totalPageCount = Mathf.CeilToInt(  ((float) inspirations.Count) / clientPageSize ); // might have to be a float.
        List<DesignInspiration> tempClientPage = new List<DesignInspiration>();
        int pageNum = 0;
        int count = 1;
        // The requested index is not used here: pages are cached from 0 upward. Example: 25
        // favorites with clientPageSize 10 give totalPageCount 3. Count reaches 10 and 20 to cache
        // pages 0 and 1, and the last 5 are cached as page 2 after the loop.
        for( int i = 0; i < inspirations.Count; i++ ){
            tempClientPage.Add(inspirations[i]);
            if( count % clientPageSize == 0 ){
                CachePage(pageNum, tempClientPage, totalPageCount);
                pageNum++;
                tempClientPage = new List<DesignInspiration>();
            }
            count++;
        }
        if( tempClientPage.Count > 0 ){
            CachePage(pageNum, tempClientPage, totalPageCount);
        }
    }
}
