/*
 * A server data set for one requested page. When the reply arrives, it records the page metadata
 * reported by the page parser alongside the item list.
 */
using UnityEngine;
using System.Collections.Generic;
using IO.Swagger.Model;

public class PagedDataSet<T,U> : ServerDataSet<T,U>, IDataPage where T : ServerObject, new() where U : APIResult {
    protected int requestedPageNumber;
    protected int requestedPageSize;
    protected int pageNumber;
    protected int totalItems;
    protected int lastPage;
    protected int pageSize;

    public PagedDataSet( int requestedPageNumber, int requestedPageSize, BaseAPIRequestHandler<U> apiHandler, IPageResultParser<T, U> resultParser ) : base( apiHandler, resultParser ) {
        this.requestedPageNumber = requestedPageNumber;
        this.requestedPageSize = requestedPageSize;
        // -1 marks the page number and total as unknown until a reply arrives. They stay -1 after
        // a failed request, and the server-backed source then takes its no-items branch.
        this.pageNumber = -1;
        this.totalItems = -1;
    }

    #region IDataPage
    public int GetPageSize() {
        return pageSize;
    }

    public int GetPageNumber() {
        return pageNumber;
    }

    public int GetTotalItems() {
        return totalItems;
    }

    public int GetLastPage() {
        return lastPage;
    }
    #endregion

    protected override void ServerDataReceived( bool success, IAPIRequestHandler<U> handler ) {
        List<T> data = null;
        if( success ) {
            IPageResultParser<T, U> pageParser = resultParser as IPageResultParser<T, U>;
            data = pageParser.GetDataList( handler.Result );
            pageSize = pageParser.GetPageSize( handler.Result );
            pageNumber = pageParser.GetPageNumber( handler.Result );
            totalItems = pageParser.GetTotalItems( handler.Result );
            lastPage = pageParser.GetLastPage( handler.Result );
        }
        // The metadata is set before this call, so code run from RemoteDataReceived already sees
        // it. On failure, the list passed is null.
        RemoteDataReceived( data );
    }

}
