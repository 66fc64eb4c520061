/*
 * Test screen that lists design inspirations page by page as text, with filter buttons that
 * restart the listing at page 0. Each filter button builds a criteria object and passes it to
 * ResetCriteriaAndFetch, which sets the paged data source's criteria and requests page 0. The
 * source reports pages to HandlePageReceived, which shows only the page matching focusedPageIndex.
 * Next and Prev move the focused page and request it, refusing while the page count is negative or
 * at either end.
 */
using UnityEngine;
using UnityEngine.UI;


using System.Collections.Generic;
using System.Text;

using IO.Swagger.Model;


public class TestDesignLibView : ViewController {
    public Text FiltersInfo;
    public Text InspirationsList;

    /// <summary>
    /// Zero-based; displayed as focusedPageIndex + 1.
    /// </summary>
    protected int focusedPageIndex;
    protected DesignInspirationPagedDataSource dataSource;

    /// <summary>
    /// Above 0.1 it adds an artificial delay to fetches and shows a busy overlay; otherwise neither
    /// happens.
    /// </summary>
    private float delay = 0.5f;

    protected DesignInspirationPagedDataSource DataSource {
        get {
            // Created on first use with its page callback wired, so every fetch path reports to
            // HandlePageReceived.
            if(dataSource == null) {
                dataSource = new DesignInspirationPagedDataSource(12, 3);
                dataSource.PageLoaded = HandlePageReceived;
            }
            return dataSource;
        }
    }

    #region ViewController overrides

    /// <summary>
    /// Each appearance starts from the unfiltered list.
    /// </summary>
    public override void WillBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection) {
        base.WillBecomeActiveView(transitionDirection);
        AllButtonPressed();
    }
    #endregion

    #region Filter changers

        public void AllButtonPressed() {
            var criteria = new PageableDesignInspirationCriteria();
            ResetCriteriaAndFetch(criteria);
        }

        public void KitchenButtonPressed() {
            var criteria = new PageableDesignInspirationCriteria();
            criteria.SetCriteria("usage", new List<string> { "kitchen" });
            ResetCriteriaAndFetch(criteria);
        }

        public void BathAndKitchenButtonPressed() {
            var criteria = new PageableDesignInspirationCriteria();
            criteria.SetCriteria("usage", new List<string> { "bathroom", "kitchen" });
            ResetCriteriaAndFetch(criteria);
        }

        public void LivingroomButtonPressed() {
            var criteria = new PageableDesignInspirationCriteria();
            criteria.SetCriteria("usage", new List<string> { "living_room" });
            ResetCriteriaAndFetch(criteria);
        }

        private void ResetCriteriaAndFetch(PageableDesignInspirationCriteria criteria) {
            if (delay > 0.1f)
            {
		DataSource.ArtificialDelay = delay;
		// The busy overlay is given the delay plus 0.5, which is 1.0 with the default delay, and
		// is dismissed when the focused page arrives.
		Singleton<ApplicationModel>.Instance.ShowBusy("Loading...", delay + 0.5f);
            }
            else
	    {
		DataSource.ArtificialDelay = 0.0f;
		
	    }

            focusedPageIndex = 0;
            DataSource.Criteria = criteria;
            DataSource.GetPage(0);
        }

    #endregion

    #region Paging logic

        private void HandlePageReceived(int pageNum, List<DesignInspiration> page) {
            // A page that arrives after the focus has moved is ignored, and the busy overlay stays
            // up until the focused page comes.
            if(pageNum == focusedPageIndex) {
                DisplayPage(page);
                DisplayFiltersInfo();
                if (delay > 0.1f)
		{
		    Singleton<ApplicationModel>.Instance.DismissBusy();
		}
            }
        }
        
        private void DisplayPage(List<DesignInspiration> inspirations) {
            var sb = new StringBuilder();
            // For the first page of three this reads "Page 1 Of 3".
            sb.Append("Page " + (focusedPageIndex+1) + " Of " + DataSource.NumPages + "\n\n");
            foreach(var inspiration in inspirations) {
                sb.Append(inspiration.Title + "(" + inspiration.Usage + ")\n");
            }

            InspirationsList.text = sb.ToString();
        }

        private void DisplayFiltersInfo() {
            var filters = DataSource.GetFilters();
            var sb = new StringBuilder("Filters Info: ");
            foreach(var category in filters.Filters) {
                sb.Append("(" + category.Key + ": ");
                foreach(var filter in  category.Value) {
                    sb.Append(filter.FriendlyName + " / ");
                }
                sb.Append("); ");
            }
            FiltersInfo.text = sb.ToString();
        }

        public void NextButtonPressed() {
            // A negative page count is taken to mean the first page has not loaded yet.
            if(DataSource.NumPages < 0) {
                Debug.Log("Waiting for data to load");
                return;
            }

            // With three pages the last index is 2, so Next does nothing once focusedPageIndex
            // reaches 2.
            if(focusedPageIndex >= DataSource.NumPages - 1) {
                Debug.Log("At last page");
                return;
            }

            focusedPageIndex++;
            DataSource.GetPage(focusedPageIndex);
        }

        public void PrevButtonPressed() {
            if(DataSource.NumPages < 0) {
                Debug.Log("Waiting for data to load");
                return;
            }

            // Index 0 is the first page, so Prev does nothing there.
            if(focusedPageIndex < 1) {
                Debug.Log("At first page");
                return;
            }
            focusedPageIndex--;
            DataSource.GetPage(focusedPageIndex);
        }

    #endregion
}
