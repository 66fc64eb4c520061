/*
 * A paged product browser that lists only the user's favorite products, fetched in pages of
 * PageSize. It refreshes on every activation, so favorites changed on other screens appear when
 * the user returns. It also links to the full material browser and to the help overlay.
 */
using System.Collections.Generic;
using System.ComponentModel;
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

public class MyMaterialsBrowserView : PagedMaterialBrowserView
{
    /// <summary>
    /// This static coordinator is shared by all instances of the view.
    /// </summary>
    public static HelpRequestCoordinator HelpRequestManager = new HelpRequestCoordinator();

    protected override AbstractPageableDataSource<Product> MakeDataSource()
    {
        return new ProductFavoritesDataSource(PageSize);
    }

    protected override List<ProductCategory.Category> InitialUsages()
    {
        return null;
    }
    
    protected override bool RefreshOnBecomeActive()
    {
        return true;
    }

    public void MoreMaterialsButtonPressed()
    {
        // Passes the selected usage filters to the editor and clears the favorites cache before
        // switching to the default material browser.
        Singleton<ProjectEditor>.Instance.CurrentlyFocusedUsages = UsageButtonsControl.SelectedData.Usages;
        DataSource.ClearCache();
        TransitionToNewView((Singleton<ProjectEditor>.Instance.Settings.DefaultMaterialBrowserPrefab));
    }

    public void HelpButtonToggle(bool value)
    {
        RectTransform[] rectTransforms = GetComponent<HelpPanelTargets>().HelpPanelRectTransformTargets;
	    // Shows or hides the help overlay on the panel targets listed in the HelpPanelTargets
	    // component.
	    HelpRequestManager.ExecuteHelpRequest(value, rectTransforms, 0);

        // Track with standard interface manager
        AnalyticsEngine.ControlTouchedEvent("My Products Help Button");
    }
}
