/*
 * Shows a paged, filterable grid of products, fetching pages from a lazily created data source and
 * feeding them to a page scroller. A usage choice from the usage buttons resets the query through
 * ResetUseCriteria, which clears the filter panel and sets a category criterion. Filter-panel
 * changes add their own criteria through OnFilterKeyChanged. Both paths end in
 * ResetCriteriaAndFetch, which requests page 0. Results come back through HandlePageReceived,
 * which builds the remaining pages after the first page of a new query and rebuilds the filter
 * dropdowns when the reset came from a usage change. Event subscriptions are paired in OnEnable
 * and OnDisable, and help-panel targets go to a coordinator shared by every instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System.Xml.Serialization;

using IO.Swagger.Model;

using UnityEngine.EventSystems;

public class PagedMaterialBrowserView : ViewController, IPointerDownHandler
{
    /// <summary>
    /// Static, so every instance of this view and its subclasses drives the same help coordinator.
    /// </summary>
    public static HelpRequestCoordinator HelpRequestManager = new HelpRequestCoordinator();

    public MaterialPageScrollerController MaterialPageScrollerController;
    public PagedMaterialBrowserFilters PagedMaterialBrowserFilters;
    /// <summary>
    /// Only a default: OnEnable overwrites it with the grid's cell count, and the data source reads
    /// it once, when it is first created.
    /// </summary>
    public int PageSize = 12;
    public UnityEngine.GameObject MaterialDetailViewPrefab;
    public UsageButtonsControl UsageButtonsControl;
    public UnityEngine.UI.ScrollRect UsageButtonsScrollRect;
    //maintain references to help screen  panel targets, particularly "favorite button" and the "like button", so that its step can modify control before presenting
    public HelpPanelTargets HelpPanelTargetsMaterials;
 
    /// <summary>
    /// True from ResetCriteriaAndFetch until the first page of that query arrives; while it is set,
    /// ResetUseCriteria ignores new usage resets.
    /// </summary>
    private bool waitingForPageResults = false;
    /// <summary>
    /// Set when a reset comes from a usage change, so the first-page handler knows to rebuild the
    /// filter dropdowns from the new results.
    /// </summary>
    private bool resettingUseCriteria = false;
    /// <summary>
    /// Last page number handled; -1 marks a fresh query, so the next page 0 takes the first-page
    /// branch of HandlePageReceived.
    /// </summary>
    private int pageReceived = -1;
    /// <summary>
    /// Page asked for by the scroller, or -1; its arrival forces the visible cells to refresh.
    /// </summary>
    private int pageRequested = -1;
    private bool displayedForFirstTime = false;
    private PageableProductCriteria pageableDataCriteria = null;
    protected AbstractPageableDataSource<Product> dataSource = null;

    private PageableProductCriteria PageableDataCriteria
    {
        get
        {
            // Created on demand so callers can set criteria without a null check; ResetUseCriteria
            // replaces it with a fresh instance.
            if (pageableDataCriteria == null)
            {
                pageableDataCriteria = new PageableProductCriteria();
            }

            return pageableDataCriteria;
        }

        set
        {
            pageableDataCriteria = value;
        }
    }

    protected bool UsesFilters
    {
        get { return this.PagedMaterialBrowserFilters != null; }
    }

    protected AbstractPageableDataSource<Product> DataSource
    {
        get
        {
            if (dataSource == null)
            {
                // Created on first use only, so PageLoaded is hooked up once and every later page
                // result goes to HandlePageReceived.
                dataSource = MakeDataSource();
                dataSource.PageLoaded = HandlePageReceived;
            }

            return dataSource;
        }
    }

    /// <summary>
    /// Subclasses can override this to supply a different source; the default builds one with the
    /// current PageSize.
    /// </summary>
    protected virtual AbstractPageableDataSource<Product> MakeDataSource()
    {
        return new ProductPagedDataSource(PageSize, 3);
    }

    public void HelpButtonToggle(bool value)
    {
        PagedMaterialBrowserView.HelpRequestManager.ExecuteHelpRequest(value, HelpPanelTargetsMaterials.HelpPanelRectTransformTargets);

        AnalyticsEngine.ControlTouchedEvent("Product Browser Help Button");
    }



    //use is a 1 element filter, of type USE.  May be null to indicate all (c.f. OnFilterKeyChanged, where we will override USE when other filters are set)
    private List<string> filterUseStrings = null;



    private List<string> FilterUseStrings
    {
        get
        {
            if (filterUseStrings == null)
            {
                filterUseStrings = new List<string>();
            }

            return filterUseStrings;
        }

        set
        {
            filterUseStrings = value;
        }
    }

    /// <summary>
    /// Each subscription here has a matching removal in OnDisable; keep the two lists in step so no
    /// handler fires on a disabled view.
    /// </summary>
    void OnEnable()
    {
        // Subscribe stuff

        if (UsesFilters)
        {
            PagedMaterialBrowserFilters.OnFilterKeyChanged += OnFilterKeyChanged;

            PagedMaterialBrowserFilters.OnFiltersAllCleared += OnFiltersAllCleared;
        }

        MaterialPageScrollerController.OnPageRequested += OnPageRequested;

        MaterialPageScrollerController.OnUpdateLikeHelpTarget += OnUpdateLikeHelpTarget;

        MaterialBrowserButton.OnMaterialSelected += MaterialSelected;
        MaterialBrowserButton.OnMaterialFavorited += MaterialFavorited;

        UsageButtonsControl.OnUsagesChanged.AddListener(HandleUsagesChanged);

        // Page size follows the grid layout, so one page fills the visible cells.
        PageSize = MaterialButtonGridLayout.ButtonCellCount();
    }

    void OnDisable()
    {
        // Unsubscribe stuff

        if (UsesFilters)
        {
            PagedMaterialBrowserFilters.OnFilterKeyChanged -= OnFilterKeyChanged;

            PagedMaterialBrowserFilters.OnFiltersAllCleared -= OnFiltersAllCleared;
        }

        MaterialPageScrollerController.OnPageRequested -= OnPageRequested;

        MaterialPageScrollerController.OnUpdateLikeHelpTarget -= OnUpdateLikeHelpTarget;

        MaterialBrowserButton.OnMaterialSelected -= MaterialSelected;
        MaterialBrowserButton.OnMaterialFavorited -= MaterialFavorited;

        UsageButtonsControl.OnUsagesChanged.RemoveListener(HandleUsagesChanged);
    }

    public override void WillResignActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        HelpRequestManager.ExecuteResignActiveHelpRequest();

        // Only a back transition clears the focused usages, so InitialUsages returns null on the
        // next first display; forward transitions keep them.
        if (transitionDirection == ApplicationStateTransition.ApplicationStateTransitionDirection.BACK)
        {
            Singleton<ProjectEditor>.Instance.CurrentlyFocusedUsages = null;
        }
    }

    public override void DidResignActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.DidResignActiveView(transitionDirection);
    }

    private void OnUpdateLikeHelpTarget(RectTransform target)
    {
        // The exact type check means subclasses skip this and leave the like-button slot (index 1)
        // of the targets untouched.
        if (GetType().Name == "PagedMaterialBrowserView")
        {
            HelpPanelTargetsMaterials.HelpPanelRectTransformTargets[1] = target;
        
            PagedMaterialBrowserView.HelpRequestManager.ExecuteBecomeActiveHelpRequest(HelpPanelTargetsMaterials.HelpPanelRectTransformTargets);
        }
    }

    private void ResetUseCriteria(List<string> filterStrings)
    {
        // A usage change that arrives while a query is loading is dropped, not queued.
        if (waitingForPageResults)
        {
            return;
        }

        resettingUseCriteria = true;

        if (UsesFilters)
        {
            PagedMaterialBrowserFilters.ClearAllFilterDropdownsAndTags();
        }

        // Starts from empty criteria so filters from the previous usage do not carry over; only
        // the category criterion is added back.
        PageableDataCriteria = new PageableProductCriteria();

        if (filterStrings != null)
        {
            PageableDataCriteria.SetCriteria("category", filterStrings);
        }

        ResetCriteriaAndFetch(PageableDataCriteria);
    }

    /// <summary>
    /// Flattens the values of all the filter definitions into one list under the filter name. For
    /// example, definitions with values {a} and {b, c} give {a, b, c}. This path keeps other
    /// criteria and leaves resettingUseCriteria unset, so the dropdowns are not rebuilt.
    /// </summary>
    private void OnFilterKeyChanged(string filterName, List<PageableDataFilterDefinition> filters)
    {
        List<string> filterStrings = new List<string>();

        foreach (PageableDataFilterDefinition filter in filters)
        {
            foreach (string filterValue in filter.FilterValues)
            {
                filterStrings.Add(filterValue);
            }
        }

        PageableDataCriteria.SetCriteria(filterName, filterStrings);

        ResetCriteriaAndFetch(PageableDataCriteria);
    }

    /// <summary>
    /// Re-applies the current usage as the category criterion, so clearing the filters keeps the
    /// usage choice.
    /// </summary>
    private void OnFiltersAllCleared()
    {
        ResetUseCriteria(FilterUseStrings);
    }

    private void DebugDisplayFilters(List<PageableDataFilterDefinition> filters)
    {
        foreach (PageableDataFilterDefinition filter in filters)
        {
            Debug.Log("Filter = " + filter.FriendlyName);

            foreach (string filterValue in filter.FilterValues)
            {
                Debug.Log("FilterValue = " + filterValue);
            }
        }
    }

    public override void WillBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.WillBecomeActiveView(transitionDirection);

        //generalized help, refering to each helptarget's attached texts.  Position wouldnt be used in help/holding tutorial
        PagedMaterialBrowserView.HelpRequestManager.ExecuteBecomeActiveHelpRequest(HelpPanelTargetsMaterials.HelpPanelRectTransformTargets);

        // Sets up the usage buttons only when RefreshOnBecomeActive allows it (by default, the
        // first display); later returns keep the grid and query as they were.
        if (RefreshOnBecomeActive())
        {
            UsageButtonsControl.ShowUsageButtons(InitialUsages());

            // Scrolls the usage list so the preselected choice is in view, then applies that
            // choice, which issues the first query.
            UsageButtonsScrollRect.verticalNormalizedPosition = UsageButtonsControl.GetNormalizedPositionOfCurrentChoice();
            HandleUsagesChanged();

            displayedForFirstTime = true;
        }
    }

    public override void DidBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.DidBecomeActiveView(transitionDirection);

        Singleton<InternetChecker>.Instance.CheckInternet(() =>
        {

        },
        () =>
        {
            Singleton<ApplicationModel>.Instance.ShowAlert("Sorry - we can't reach the internet. New content will be unavailable. Please check your connection and try again.", "Ok");
        });
    }

    #region IPointerDownHandler implementation

    public void OnPointerDown(PointerEventData eventData)
    {
        if (UsesFilters)
        {
            PagedMaterialBrowserFilters.HideUnnecessaryFilterPanels();
        }
    }

    #endregion

    /// <summary>
    /// Returns true exactly once per instance; subclasses may override it to refresh on every
    /// activation.
    /// </summary>
    protected virtual bool RefreshOnBecomeActive()
    {
        if (!displayedForFirstTime)
        {
            displayedForFirstTime = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the project's focused usages when there is at least one, else null, and
    /// ShowUsageButtons gets that value unchanged.
    /// </summary>
    protected virtual List<ProductCategory.Category> InitialUsages()
    {
        if (Singleton<ProjectEditor>.Instance.CurrentlyFocusedUsages != null &&
            Singleton<ProjectEditor>.Instance.CurrentlyFocusedUsages.Count > 0)
        {
            return Singleton<ProjectEditor>.Instance.CurrentlyFocusedUsages;
        }
        else
        {
            return null;
        }
    }

    void ResetCriteriaAndFetch(PageableProductCriteria criteria)
    {
        // The flag and the -1 reset must be in place before GetPage, so that a page 0 result, even
        // one delivered at once, is treated as the first page of this query.
        waitingForPageResults = true;
        pageReceived = -1;

        Singleton<ApplicationModel>.Instance.ShowBusy("Loading Materials");

        DataSource.Criteria = criteria;

        // The initial page is created before page 0 is requested, so the result has a page to land
        // in.
        MaterialPageScrollerController.CreateInitialPage();

        DataSource.GetPage(0);
    }

    void HandlePageReceived(int pageNum, List<Product> pageOfTreatments)
    {
        // First page of a new query: dismiss busy, fill page 0, create the remaining pages from
        // NumPages now that it is known, and refresh the visible cells. Any other page below
        // NumPages takes the second branch; pages at or past NumPages only update pageReceived.
        if (pageReceived == -1 && pageNum == 0)
        {
            Singleton<ApplicationModel>.Instance.DismissBusy();
            MaterialPageScrollerController.HandlePageReceived(pageNum, pageOfTreatments);
            MaterialPageScrollerController.CreateAdditionalPages(DataSource.NumPages);
            MaterialPageScrollerController.ForceUpdateAllActiveCellViews(pageNum);

            // Filter dropdowns are rebuilt only after a usage reset, since ResetUseCriteria
            // cleared them; a filter change keeps the panel as the user set it.
            if (resettingUseCriteria)
            {
                if (UsesFilters)
                {
                    PageableDataFilters filterDescription = DataSource.GetFilters();

                    PagedMaterialBrowserFilters.SetupFilters(filterDescription);
                }
            }

            // Clearing both flags here lets the next usage change pass through ResetUseCriteria.
            waitingForPageResults = false;
            resettingUseCriteria = false;
        }
        else if (pageNum < DataSource.NumPages)
        {
            MaterialPageScrollerController.HandlePageReceived(pageNum, pageOfTreatments);

            Singleton<ApplicationModel>.Instance.DismissBusy();

            // Only the page the scroller asked for forces a full cell refresh; other arrivals just
            // fill their page. For example, if page 3 is requested and pages 2 and 3 arrive, only
            // page 3 refreshes the cells and resets pageRequested to -1.
            if (pageNum == pageRequested)
            {
                MaterialPageScrollerController.ForceUpdateAllActiveCellViews(pageNum);

                pageRequested = -1;
            }
        }

        // Recorded for every arrival, so after the first page any later page 0 goes to the second
        // branch.
        pageReceived = pageNum;
    }

    void OnPageRequested(int pageNumber)
    {
        DataSource.GetPage(pageNumber);
        pageRequested = pageNumber;
        // HandlePageReceived dismisses this busy indicator when a page below NumPages arrives.
        Singleton<ApplicationModel>.Instance.ShowBusy("Loading Materials");
    }

    public void BackButton()
    {
        TransitionBack();
    }

    private void HandleUsagesChanged()
    {
        SetUsageChoice(UsageButtonsControl.SelectedData);
    }

    private void SetUsageChoice(UsageChoiceData choiceData)
    {
        // A choice with usages becomes the category criterion; an empty choice resets with no
        // category criterion at all.
        if (choiceData.Usages.Count > 0)
        {
            FilterUseStrings = choiceData.UsagesAsStrings();

            ResetUseCriteria(FilterUseStrings);
        }
        else
        {
            FilterUseStrings = null;
            ResetUseCriteria(null);
        }
    }

    void MaterialSelected(Product surfaceTreatment, MaterialBrowserButton materialBrowserButton)
    {
        // The detail view reads the selection from ProjectEditor, so it is set before the
        // transition.
        Singleton<ProjectEditor>.Instance.CurrentlySelectedProduct = surfaceTreatment;

        TransitionToNewView(MaterialDetailViewPrefab);
    }

    void MaterialFavorited(Product surfaceTreatment, bool isFavorite)
    {
        Singleton<GenieDataLibrary>.Instance.SetFavoriteProduct(surfaceTreatment, isFavorite);
    }
}
