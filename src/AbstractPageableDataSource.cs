/*
 * Serves pages of server objects to one listener through a per-page cache. GetPage answers from
 * the cache when it can; otherwise it calls the subclass's FetchPage, which is expected to hand
 * its result back through CachePage. CachePage stores the page, records the total page count and
 * raises PageLoaded. Replacing Criteria drops the cache and resets the page count to -1, so pages
 * fetched under old criteria are never reused. The brand helpers narrow results to the partner
 * brand when partner mode is on.
 */
using System.Collections.Generic;
using UnityEngine;
using IO.Swagger.Model;
using System;

public abstract class AbstractPageableDataSource<T> where T: ServerObject
{
    public delegate void PageLoadedHandler(int index, List<T> page);

    public float ArtificialDelay = 0;

    protected PageLoadedHandler pageLoaded;
    protected BasePageableDataCriteria criteria;
    protected Dictionary<int, List<T>> pageCache;
    // promise: after we fetch these will be updated
    protected int numPages = -1; 
    protected int apiPageSizeMultiplier = 3;
    protected int clientPageSize = 12;

    public AbstractPageableDataSource(int clientPageSize)
    {
        this.clientPageSize = clientPageSize;
    }

    public abstract PageableDataFilters GetFilters();
    protected abstract void FetchPage(int page);

    public PageLoadedHandler PageLoaded
    {
        get
        {
            return pageLoaded;
        }
        set
        {
            pageLoaded = value;
        }
    }

    public int NumPages
    {
        get
        {
            return numPages;
        }
    }

    public BasePageableDataCriteria Criteria
    {
        get
        {
            // Created lazily, so the getter never returns null even before any criteria are set.
            if (criteria == null)
            {
                criteria = new BasePageableDataCriteria();
            }
            return criteria;
        }
        set
        {
            criteria = value;
            // Resetting to -1 marks the page count unknown until the next CachePage call. Dropping
            // the cache here keeps pages from the old criteria from being served.
            numPages = -1;
            pageCache = null;
            // The log reads this.Criteria, which would build a fresh default object if value were
            // null; the check skips logging in that case.
            if( value!= null )
                Debug.LogWarning("PAGE-SOURCE: Reset Criteria-> "+this.Criteria.ToString());
        }
    }

    protected Dictionary<int, List<T>> PageCache
    {
        get
        {
            if (pageCache == null)
            {
                pageCache = new Dictionary<int, List<T>>();
            }
            return pageCache;
        }
    }

    public void ClearCache()
    {
        PageCache.Clear();
    }

    public void GetPage(int page)
    {
        // A cached page is delivered synchronously inside GetPage, while an uncached one arrives
        // later through CachePage. Listeners must handle both timings.
        if (PageCache.ContainsKey(page))
        {
            if (PageLoaded != null)
            {
                PageLoaded(page, PageCache[page]);
            }
            return;
        }

        FetchPage(page);
    }

    protected void CachePage(int page, List<T> models, int totalPages)
    {
        // Each page carries the total, so the last fetched page's value wins.
        numPages = totalPages;
        // A refetched page replaces the old list instead of throwing on a duplicate key.
        if (PageCache.ContainsKey(page))
        {
            PageCache[page] = models;
        }
        else
        {
            PageCache.Add(page, models);
        }
        if (PageLoaded != null)
        {
            PageLoaded(page, models);
        }
    }

    protected List<Brand> GetAllBrands()
    {
        // In partner mode the list holds only the partner brand, so callers never see other
        // brands.
        if (PartnerModeHelper.GetPartnerState() == PartnerModeHelper.PartnerState.PartnerModeOn)
        {
            Brand pb = PartnerModeHelper.GetPartnerModeBrand();
            return new List<Brand> { pb };
        }

        List<Brand> brands = Singleton<GenieDataLibrary>.Instance.AllBrands();
        // Sorts in place, ascending by FriendlyName with string.CompareTo.
        brands.Sort((a, b) => { return a.FriendlyName.CompareTo(b.FriendlyName); });
        return brands;
    }

    protected Brand RequiredBrand()
    {
        if (PartnerModeHelper.GetPartnerState() == PartnerModeHelper.PartnerState.PartnerModeOn)
        {
            return PartnerModeHelper.GetPartnerModeBrand();
        }
        // Returns null outside partner mode.
        return null;
    }
}
