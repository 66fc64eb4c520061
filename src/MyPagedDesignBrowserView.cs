/*
 * A design inspiration browser limited to favorites: it pages a favorites data source by PageSize
 * and rebuilds on every activation, so newly favorited designs appear.
 */
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

public class MyPagedDesignBrowserView : PagedDesignBrowserView
{
    protected override AbstractPageableDataSource<DesignInspiration> MakeDataSource()
    {
        return new DesignInspirationFavoritesDataSource(PageSize);
    }

    protected override bool RefreshOnBecomeActive()
    {
        return true;
    }
}
