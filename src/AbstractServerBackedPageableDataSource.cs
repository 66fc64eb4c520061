using UnityEngine;
using System.Collections.Generic;
using IO.Swagger.Model;

/// <summary>
/// This acts more like our standard library object in that you can hold
/// on for a set updated count of objects. So you can pull down a full
/// set at any time after the first.
/// </summary>
public abstract class AbstractServerBackedPageableDataSource<T,U> : AbstractPageableDataSource<T> where T : ServerObject, new() where U : APIResult{
    /*
     * The general idea with this class is that it will manage itself, and once
     * the control is pushed into it, it's going to run to completion. It shouldn't
     * need to be handled at all, other than Updating and pushing in.
    */

    // This is our most recent request for a 'page fetch' here.
    private PagedDataSet<T,U> currentPageSource;
    /// <summary>
    /// Holds at most one queued request. A newer FetchPage made while busy replaces it, so only the
    /// latest queued page is ever fetched.
    /// </summary>
    private PagedDataSet<T,U> waitingPageSource;

    // But based on the thing what you requested, what page do you really want.
    private int clientPageNumberRequested = 0;

    /// <summary>
    /// For example, a client page size of 10 and a multiple of 3 give server pages of 30 items, so
    /// one server fetch fills three client pages.
    /// </summary>
    protected int ServerPageSize{
        get{ 
            return clientPageSize * serverPageSizeMultiple;
        }
    }

    protected int serverPageSizeMultiple = 1; // The number of pages the server is going to give us.

    public AbstractServerBackedPageableDataSource(int clientPageSize, int serverPageSizeMultiple = 3) : base (clientPageSize){
        this.serverPageSizeMultiple = serverPageSizeMultiple;
    }

    /// <summary>
    /// The child must create a specific data object w/ an internal [not provided] manner
    /// that can asynchronously create a PagedDataSet object.
    /// </summary>
    protected abstract PagedDataSet<T, U> GetLibraryPage( int serverPageNum);


    // BasePart

    protected override void FetchPage(int pageIndex){
        // A fetch is already in flight, so this request is queued instead of starting a second
        // one.
        if( currentPageSource != null ){
            // We're busy
            waitingPageSource = MakePage(pageIndex);
            Debug.LogWarning("PAGE-SOURCE: Fetch while busy Criteria-> " + Criteria.ToString());
        } else {
            // Proceding with this page
            currentPageSource = MakePage(pageIndex);
            ExecuteFetch(currentPageSource);
        }
    }

    private PagedDataSet<T,U> MakePage(int pageRequested){
        // Recorded here so the callback can tell which of the client pages it caches was the one
        // asked for. A queued request overwrites it.
        clientPageNumberRequested = pageRequested;
        // The required brand is written into the criteria before the page is built, so the request
        // always carries it.
        if( RequiredBrand() != null ){
            Brand requiredBrand = RequiredBrand();
            Criteria.SetCriteria(BasePageableDataCriteria.CRITERIA_BRAND_KEY, new List<string>{ requiredBrand.Id });
        }
        // For example, client page 4 with a client size of 10 and a server size of 30 gives
        // floor(40 / 30) + 1 = 2. Server page 2 holds client pages 3 to 5.
        int serverPageNumber = Mathf.FloorToInt(((float) (pageRequested * clientPageSize)) / ServerPageSize)+1; // Because the server starts at 1.
        PagedDataSet<T, U> page = GetLibraryPage(serverPageNumber);

        return page;
    
    }

    /// <summary>
    /// Fetches the page and, when it comes back, caches every client page it holds.
    /// </summary>
    /// <param name="thePage">The Page to fetch.</param>
    private void ExecuteFetch( PagedDataSet<T,U> thePage){
        // If a request was queued while this one ran, this result is dropped and the queued
        // request is fetched instead. Only the newest request's data gets cached.
        thePage.Fetch(delegate (IDataSet IDataSet) {
            if( waitingPageSource != null ){
                Debug.LogWarning("PAGE-SOURCE: Was Busy. Will Now Execute:-> " + Criteria.ToString());
                currentPageSource = waitingPageSource;
                waitingPageSource = null;
                ExecuteFetch(currentPageSource);
                return;
            }

            List<T> items = currentPageSource.List<T>();
            int totalItems = currentPageSource.GetTotalItems(); 
            // An empty result, or a total still at -1, caches an empty page 0 with a page count of
            // 1.
            if( totalItems <= 0 ){
                Debug.Log("no items in result. This is probably ok.");
                // Cleared so the next FetchPage starts at once instead of queuing.
                currentPageSource = null;
                CachePage( 0, new List<T>(), 1);
            } else {
                // For example, 45 items with a client size of 10 gives 5 pages.
                int totalPageCount = Mathf.CeilToInt(  ((float) totalItems) / clientPageSize ); // might have to be a float for variable int casting issues.

                List<T> tempClientPage = new List<T>();
                // The server numbers pages from 1, so this converts to a zero-based index.
                int serverPageNumber = currentPageSource.GetPageNumber()-1;
                // For example, server page 2 (index 1) times 30, divided by 10, gives client page
                // 3 as the first one in this set.
                int clientPageIndexStart = (serverPageNumber * ServerPageSize)/clientPageSize;
                // Counts items from 1, so the modulo test fires after every full client page.
                int clientPageIndex = 1;
                int itemIndex = 0;
                bool foundOurClientPage = false;
                for( itemIndex = 0; itemIndex < items.Count; itemIndex++ ){
                    tempClientPage.Add(items[itemIndex]);

                    if( clientPageIndex % clientPageSize == 0 ){
                        if( clientPageIndexStart == clientPageNumberRequested ){
                            foundOurClientPage = true;
                        }
                        CachePage(clientPageIndexStart, tempClientPage, totalPageCount);
                        clientPageIndexStart++;
                        tempClientPage = new List<T>();
                    }
                    clientPageIndex++;
                }
                // Trailing partial page, such as the last 5 items of a 45-item result.
                if( tempClientPage.Count > 0 ){
                    if( clientPageIndexStart == clientPageNumberRequested ){
                        foundOurClientPage = true;
                    }

                    CachePage(clientPageIndexStart, tempClientPage, totalPageCount);
                }

                // The requested page was not in this set, so an empty page is cached under its
                // index and the request still gets an answer.
                if( !foundOurClientPage ){
                    Debug.LogError("We never got back the page the client wanted. Should have been in this set: " + clientPageNumberRequested + " total pages: " + numPages);
                    CachePage(clientPageNumberRequested, new List<T>(), totalPageCount);
                }
                // Cleared only after every page is cached, so a FetchPage made from inside
                // CachePage is queued.
                currentPageSource = null;
            }
        }, false);

    }

}
