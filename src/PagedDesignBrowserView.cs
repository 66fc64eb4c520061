using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IO.Swagger.Model;
using UnityEngine.EventSystems;
using Newtonsoft.Json;
using UnityEngine.Networking;

public class PagedDesignBrowserView : ViewController, IPointerDownHandler {
	public static HelpRequestCoordinator HelpRequestManager = new HelpRequestCoordinator();

	public int PageSize = 8;
	public GameObject VRExperienceButton;
	public GameObject ButtonDivider1;
	public GameObject VideoButton;
	public GameObject ButtonDivider2;
	public DesignPageScrollerController DesignPageScrollerController;
	public PagedMaterialBrowserFilters PagedDesignBrowserFilters;
	public GameObject DesignDetailViewPrefab;
    public HelpPanelTargets HelpPanelTargetsDesigns;
	private int pageReceived = -1;
	private int pageRequested = -1;
	private bool waitingForPageResults;
	private bool resettingUseCriteria;
	private bool displayedForFirstTime;
    private PageableDesignInspirationCriteria pageableDataCriteria;
    protected AbstractPageableDataSource<DesignInspiration> dataSource;
	private List<string> filterUseStrings;
	public string VRExperienceLaunchURL;
	private static string VRExperienceURL = null;
	private string promoVideoName;
    private string promoVideoURL;

    private PageableDesignInspirationCriteria PageableDataCriteria {
        get {
                if (pageableDataCriteria == null) {
                    pageableDataCriteria = new PageableDesignInspirationCriteria();
                }
                return pageableDataCriteria;
            }
        set {
                pageableDataCriteria = value;
            }
    }

    protected bool UsesFilters {
        get {
                return PagedDesignBrowserFilters != null;
            }
    }

	protected AbstractPageableDataSource<DesignInspiration> DataSource {
		get {
			if (dataSource == null) {
				dataSource = MakeDataSource();
				// Attached once when the source is created, so every page response goes through
				// HandlePageReceived.
				dataSource.PageLoaded = new AbstractPageableDataSource<DesignInspiration>.PageLoadedHandler( HandlePageReceived );
			}
			return dataSource;
		}
	}

    protected virtual AbstractPageableDataSource<DesignInspiration> MakeDataSource()
    {
        // Reads PageSize at creation time. Subclasses can supply another source.
        return new DesignInspirationPagedDataSource(PageSize, 3);
    }

    private List<string> FilterUseStrings {
        get {
                if (filterUseStrings == null) {
                    filterUseStrings = new List<string>();
                }
                return filterUseStrings;
            }
        set {
                filterUseStrings = value;
            }
    }
		
	// Help Button toggle event purpose:
	// This function will notify the Help Request Coordinator to prepare all the help screens that are set to listen for this view's button press
	// on the target view.

	public void HelpButtonToggle(bool value)
	{
		HelpRequestManager.ExecuteHelpRequest(value, HelpPanelTargetsDesigns.HelpPanelRectTransformTargets, 0 );
		AnalyticsEngine.ControlTouchedEvent("Design Inspiration Browser Help Button");
	}

	void OnEnable() {
		if (UsesFilters) {
			PagedDesignBrowserFilters.OnFilterKeyChanged += OnFilterKeyChanged;
			PagedDesignBrowserFilters.OnFiltersAllCleared += OnFiltersAllCleared;
		}
		DesignPageScrollerController.OnPageRequested += OnPageRequested;
		DesignPageScrollerController.OnUpdateLikeHelpTarget += OnUpdateLikeHelpTarget;
		InspirationCard.OnInspirationSelected += DesignSelected;
        InspirationCard.OnDesignFavorited += DesignFavorited;
        // DataSource is built lazily from PageSize, so only a value set before first access
        // reaches the data source. Later changes don't affect it.
        PageSize = DesignButtonGridLayout.ButtonCellCount();
    }
		
	void OnDisable() {
		if (UsesFilters) {
			PagedDesignBrowserFilters.OnFilterKeyChanged -= OnFilterKeyChanged;
			PagedDesignBrowserFilters.OnFiltersAllCleared -= OnFiltersAllCleared;
		}
		DesignPageScrollerController.OnPageRequested -= OnPageRequested;
		DesignPageScrollerController.OnUpdateLikeHelpTarget -= OnUpdateLikeHelpTarget;
		InspirationCard.OnInspirationSelected -= DesignSelected;
		InspirationCard.OnDesignFavorited -= DesignFavorited;
	}

	public override void WillResignActiveView (ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
	{
		HelpRequestManager.ExecuteResignActiveHelpRequest();
	}

	// when the like button for spefic cell updates this function is called so that the help targets can change

	private void OnUpdateLikeHelpTarget( RectTransform target ) {
		if (this.GetType().Name == "PagedDesignBrowserView") {
			// Needs at least two targets in the array. The exact type-name check keeps subclasses
			// from overwriting this view's help targets.
			HelpPanelTargetsDesigns.HelpPanelRectTransformTargets [1] = target;
			HelpRequestManager.ExecuteBecomeActiveHelpRequest(HelpPanelTargetsDesigns.HelpPanelRectTransformTargets, 0);
		}
	}

	private void ResetUseCriteria(List<string> filterStrings) {
		// A reset while the first page is still pending is dropped rather than queued.
		// OnFilterKeyChanged has no such check.
		if (waitingForPageResults) {
			return;
		}
		// Tells HandlePageReceived to rebuild the filter UI from the next first-page response.
		// Only a criteria reset does that, not a single filter change.
		resettingUseCriteria = true;
        if (UsesFilters)
        {
            PagedDesignBrowserFilters.ClearAllFilterDropdownsAndTags();
        }
        PageableDataCriteria = new PageableDesignInspirationCriteria();
		if (filterStrings != null) {
			PageableDataCriteria.SetCriteria("usage", filterStrings);
		}
		ResetCriteriaAndFetch(PageableDataCriteria);
	}

	private void OnFilterKeyChanged(string filterName, List<PageableDataFilterDefinition> filters) {
        List<string> values = new List<string>();
        foreach (PageableDataFilterDefinition filter in filters) {
            foreach (string filterValue in filter.FilterValues)
            {
                values.Add(filterValue);
            }
        }
        // Values from all definitions are flattened into one list under filterName, replacing that
        // key's earlier values while other keys stay.
        PageableDataCriteria.SetCriteria(filterName, values);
        ResetCriteriaAndFetch(PageableDataCriteria);
	}

    private void OnFiltersAllCleared() {
		Debug.Log("Filters all cleared");
        ResetUseCriteria(FilterUseStrings);
	}

    private void DebugDisplayFilters(List<PageableDataFilterDefinition> filters ) {
        foreach (PageableDataFilterDefinition filterDef in filters) {
            Debug.Log("Filter = " + filterDef.FriendlyName);
            foreach (string filterValue in filterDef.FilterValues)
            {
                Debug.Log("FilterValue = " + filterValue);
            }
        }
    }

    public override void WillBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        if (VRExperienceButton != null)
        {
            VRExperienceButton.SetActive(ApplicationConfig.AllowVRButton() && !string.IsNullOrEmpty(VRExperienceLaunchURL));
            if (ApplicationConfig.AllowVRButton() && VRExperienceURL == null)
			{
				StartCoroutine(RetrieveVRExperienceUrl());
			}
        }

        if (VideoButton != null)
        {
            ShowVideoInformation();
        }

        base.WillBecomeActiveView(transitionDirection);
		HelpRequestManager.ExecuteBecomeActiveHelpRequest(HelpPanelTargetsDesigns.HelpPanelRectTransformTargets, 0);
        if (RefreshOnBecomeActive())
        {
            // Only the first activation resets to no usage filter. Later returns keep the current
            // criteria and pages.
            ResetUseCriteria(null);
            displayedForFirstTime = true;
        }
	}
		
	public void OnPointerDown(PointerEventData eventData) {
		// clsoe all dropdowns when background is touched
		if (UsesFilters) {
			PagedDesignBrowserFilters.HideUnnecessaryFilterPanels ();
		}
	}

    protected virtual bool RefreshOnBecomeActive()
    {
        // Also sets displayedForFirstTime, so later activations return false unless a subclass
        // overrides this.
        if (!displayedForFirstTime)
        {
            displayedForFirstTime = true;
            return true;
        }
        return false;
    }

    protected virtual List<ProductCategory.Category> InitialUsages()
    {
        if (Singleton<ProjectEditor>.Instance.CurrentlyFocusedUsages != null && Singleton<ProjectEditor>.Instance.CurrentlyFocusedUsages.Count > 0)
        {
            return Singleton<ProjectEditor>.Instance.CurrentlyFocusedUsages;
        }
        return null;
    }

    private void ResetCriteriaAndFetch(PageableDesignInspirationCriteria criteria)
    {
		// The busy indicator shown here is dismissed when page 0 arrives in HandlePageReceived.
		waitingForPageResults = true;
		pageReceived = -1;
		Singleton<ApplicationModel>.Instance.ShowBusy("Loading Designs");
		DataSource.Criteria = criteria;
		// The initial page is created before the request, so the scroller exists when the response
		// arrives.
		DesignPageScrollerController.CreateInitialPage();
		DataSource.GetPage(0);
	}

	// a bit tricky
	// now in this implementation 
	// we pass the first page to the scroll controller first
	// so it can setup the listings
	// then we ask it to create additional pages
	// import is that we dont send the pages to the the cell views until the second new page response comes in
	// after this happens 'pageReceived' will update to the latest page id
	// that will let us know the server has responded with the rest of the pages which can be distributed to the additional
	// cell views


	private void HandlePageReceived(int pageNum, List<DesignInspiration> pageOfDesigns) {
		// Only the first page 0 after a reset gets here, because ResetCriteriaAndFetch sets
		// pageReceived to -1 and every response then sets it. A later page 0 goes to the branch
		// below.
		if (pageReceived == -1 && pageNum == 0) {
			Singleton<ApplicationModel>.Instance.DismissBusy();

			// just display first page, for now
			DesignPageScrollerController.HandlePageReceived(pageNum, pageOfDesigns);
			// setup all the new pages
			DesignPageScrollerController.CreateAdditionalPages(DataSource.NumPages);

			// force update all the cells, not sure why this is needed, but it is
			DesignPageScrollerController.ForceUpdateAllActiveCellViews(pageNum);

			if (resettingUseCriteria && UsesFilters) {
				PageableDataFilters filters = DataSource.GetFilters();
				PagedDesignBrowserFilters.SetupFilters(filters);
			}
			waitingForPageResults = false;
			resettingUseCriteria = false;
		} else if (pageNum < DataSource.NumPages) {
			// now take all the rest of the results and assign them to the queued cells
			// basically a repeat of the paging stage above - but now for all remaining items in the results list
			DesignPageScrollerController.HandlePageReceived(pageNum, pageOfDesigns);
			// force update such pages that are currently being reviewed by the user
			if (pageNum == pageRequested) {
				Singleton<ApplicationModel>.Instance.DismissBusy();
				DesignPageScrollerController.ForceUpdateAllActiveCellViews(pageNum);
				pageRequested = -1;
			}
		}
		// assign last page received
		pageReceived = pageNum;
	}

	private void OnPageRequested( int pageNumber ) {
		DataSource.GetPage( pageNumber );
		pageRequested = pageNumber;
		Singleton<ApplicationModel>.Instance.ShowBusy("Loading Designs");
	}

	public void BackButton() {
		TransitionBack ();
	}

	private void SetUsageChoice(UsageChoiceData choiceData) {
		// An empty usage list resets with no usage criterion rather than an empty one.
		if (choiceData.Usages.Count > 0) {
			FilterUseStrings = choiceData.UsagesAsStrings ();
			ResetUseCriteria(FilterUseStrings);
		} else {
			ResetUseCriteria(null); // reset to nothing aka show all
		}
    }

    private void DesignSelected(DesignInspiration design)
    {
		Singleton<ProjectEditor>.Instance.CurrentlySelectedDesignInspiration = design;
		TransitionToNewView (DesignDetailViewPrefab);
	}

	private void DesignFavorited(DesignInspiration design, bool isFavorite) {
		Singleton<GenieDataLibrary>.Instance.SetFavoriteInspiration(design, isFavorite);
	}

	private void ShowVideoInformation()
	{
		// Hidden until the callback confirms a name, a URL and a PromoVideoButton component. The
		// dividers are refreshed even when no client is returned.
		VideoButton.SetActive(false);
		Singleton<GenieDataLibrary>.Instance.GetAppClient(delegate (AppClient appClient)
			{
				if (appClient != null && appClient.PromoVideo != null)
				{
					Debug.Log("AppClient = " + appClient.ToString());
                    if (!string.IsNullOrEmpty(appClient.PromoVideo.Name) && !string.IsNullOrEmpty(appClient.PromoVideo.Video.Url))
                    {
                        promoVideoName = appClient.PromoVideo.Name;
						promoVideoURL = appClient.PromoVideo.Video.Url;

						PromoVideoButton buttonComponent = VideoButton.GetComponent<PromoVideoButton>();
						if (buttonComponent != null)
						{
							buttonComponent.SetName(promoVideoName);
							VideoButton.SetActive(true);
						}
					}
				}
				SetButtonDividerState();
			}, false);
	}

	public void PlayPromoVideo()
	{
		AnalyticsEngine.CustomEvent("Video Viewed",
									new Dictionary<string, object> { { "name", promoVideoName } });
		AnalyticsEngine.ControlTouchedEvent("Design Inspiration Browser Promo Video Button");
		// promoVideoURL is set only by the ShowVideoInformation callback, and the button is shown
		// only after that.
		Handheld.PlayFullScreenMovie(promoVideoURL, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
	}

	public void VRExperienceButtonPressed()
	{
		// This customScheme will test if app is installed - OH LORDY it is hacky, but we don't have any way to universallink back (yet).
        Application.OpenURL(VRExperienceLaunchURL);

        // once app is opened, go to url - again this is hacky, but since we don't have any confirmation we can't know
        // for sure that we should do this...
        LeanTween.delayedCall(gameObject, 0.5f, delegate
        {
			// VRExperienceURL is read when the delay ends, so a fetch that is still running leaves
			// it unset and the second open is skipped.
			if (!string.IsNullOrEmpty(VRExperienceURL))
			{
                Application.OpenURL(VRExperienceURL);
			}
        });
    }

	private void OnApplicationPause(bool isPausing)
	{
		// This is called on both pause and resume. It cancels every pending LeanTween call on this
		// object, including the delayed second OpenURL, if the app pauses within 0.5 seconds.
		LeanTween.cancel(gameObject);
	}

	private IEnumerator RetrieveVRExperienceUrl()
	{
		UnityWebRequest www = UnityWebRequest.Get("https://static.example/vr-urls.json");
		yield return www.Send();
		 
		Dictionary<string, string> vrAppDownloadResult = null;
		try
		{
			string vrAppDownloadJson = www.downloadHandler.text;
			vrAppDownloadResult = (Dictionary<string, string>)JsonConvert.DeserializeObject(vrAppDownloadJson, typeof(Dictionary<string, string>));

			VRExperienceURL = string.Empty;
			VRExperienceURL = vrAppDownloadResult["android"];
		}
		catch (System.Exception ex)
		{
			Debug.LogWarning("OpenVRExperienceUrl: We sent the following request to the server: " + www.url + ", and received an exception: " + ex.Message);
		}
		VRExperienceButton.SetActive(!string.IsNullOrEmpty(VRExperienceURL) || !string.IsNullOrEmpty(VRExperienceLaunchURL));
		SetButtonDividerState();
	}

	public void SetButtonDividerState()
	{
		// The first divider needs both buttons visible; the second needs either one.
		ButtonDivider1.SetActive(VideoButton != null && VideoButton.activeSelf && VRExperienceButton.activeSelf);
		ButtonDivider2.SetActive((VideoButton != null && VideoButton.activeSelf) || VRExperienceButton.activeSelf);
	}
}
