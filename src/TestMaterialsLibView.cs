/*
 * A Unity test screen that pages through products from a lazily created favorites data source. It
 * writes each received page's product names and the source's filters into text fields, and can
 * simulate slow loading. Category buttons build fresh criteria and restart at page 0. The data
 * source calls back through HandlePageReceived, which draws a page only if it matches
 * focusedPageIndex, so replies for other pages are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ARAppTools;
using IO.Swagger.Model;

public class TestMaterialsLibView : ViewController
{
    public Text FiltersInfo;
    public Text TreatmentsList;
    /// <summary>
    /// Zero-based page the view wants shown; DisplayPage adds 1 for the label.
    /// </summary>
    protected int focusedPageIndex;
    public Text ArtificialDelaySeconds;
    protected AbstractPageableDataSource<Product> dataSource;

    protected AbstractPageableDataSource<Product> DataSource
    {
        get
        {
            // Created on first use and given HandlePageReceived before any GetPage call, so every
            // page passes the focus check.
            if (dataSource == null)
            {
                dataSource = new ProductFavoritesDataSource(12);
                dataSource.PageLoaded = HandlePageReceived;
            }
            return dataSource;
        }
    }

    override public void WillBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.WillBecomeActiveView(transitionDirection);

        AllTreatmentsButtonPressed();
    }

    public void AllTreatmentsButtonPressed()
    {
        PageableProductCriteria criteria = new PageableProductCriteria();
        ResetCriteriaAndFetch(criteria);
    }

    public void WallFloorOnlyTreatmentButtonPressed()
    {
        PageableProductCriteria criteria = new PageableProductCriteria();
        criteria.SetCriteria("category", new List<string>() {"wall", "floor", "wall_floor"});
        ResetCriteriaAndFetch(criteria);
    }

    public void CarpetsButtonPressed()
    {
        PageableProductCriteria criteria = new PageableProductCriteria();
        criteria.SetCriteria("category", new List<string>() {"carpet"});
        ResetCriteriaAndFetch(criteria);
    }

    private void ResetCriteriaAndFetch(PageableProductCriteria criteria)
    {
        // Parsed on each fetch; e.g. "2" sets a 2 s delay and a busy overlay lasting 2.5 s, while
        // 0.1 or less clears the delay and shows no overlay.
        float delayAmount = float.Parse(ArtificialDelaySeconds.text);
        if (delayAmount > 0.1f)
        {
            DataSource.ArtificialDelay = delayAmount;
            ApplicationModel.Instance.ShowBusy("Loading...", delayAmount + 0.5f);
        }
        else
        {
            DataSource.ArtificialDelay = 0;
        }
        
        // Reset before requesting page 0 so its reply passes the check in HandlePageReceived.
        focusedPageIndex = 0;
        DataSource.Criteria = criteria;
        DataSource.GetPage(0);
    }

    private void HandlePageReceived(int pageNum, List<Product> pageOfTreatments)
    {
        if (pageNum == focusedPageIndex)
        {
            DisplayPage(pageOfTreatments);
            DisplayFiltersInfo();
            // Uses the same 0.1 threshold as ResetCriteriaAndFetch, so the overlay is dismissed in
            // the case where it was shown.
            float delayAmount = float.Parse(ArtificialDelaySeconds.text);
            if (delayAmount > 0.1f)
            {
            	ApplicationModel.Instance.DismissBusy();
            }
        }
    }

    private void DisplayPage(List<Product> treatments)
    {
        // E.g. focusedPageIndex 0 with NumPages 3 gives "Page 1 Of 3".
        string strList = "Page " + (this.focusedPageIndex + 1) + " Of " + DataSource.NumPages + "\n\n";

        foreach (Product forView in treatments)
        {
            strList = strList + forView.FriendlyName + "\n";
        }

        TreatmentsList.text = strList;
    }

    private void DisplayFiltersInfo()
    {
        PageableDataFilters filters = DataSource.GetFilters();
        string filterInfo = "Filters Info: ";
        foreach(KeyValuePair<string,List<PageableDataFilterDefinition>> filterEntry in filters.Filters)
        {
            // Each key renders as "(key: name / name / ); ".
            filterInfo = filterInfo + "(" + filterEntry.Key + ": ";
            foreach (PageableDataFilterDefinition filter in filterEntry.Value)
            {
                filterInfo = filterInfo + filter.FriendlyName + " / ";
            }

            filterInfo = filterInfo + "); ";
        }
        FiltersInfo.text = filterInfo;
    }

    public void NextButtonPressed()
    {
        // A negative page count is treated as data not yet loaded.
        if (DataSource.NumPages < 0)
        {
            UnityEngine.Debug.Log("Waiting for data to load");
            return;
        }
        // With NumPages 3, indices 0 to 2 are valid, so at index 2 no further page is requested.
        if (focusedPageIndex >= DataSource.NumPages - 1)
        {
            UnityEngine.Debug.Log("At last page");
            return;
        }
        focusedPageIndex += 1;
        DataSource.GetPage(focusedPageIndex);
    }

    public void PrevButtonPressed()
    {
        if (DataSource.NumPages < 0)
        {
            UnityEngine.Debug.Log("Waiting for data to load");
            return;
        }
        // Index 0 is the first page, so it cannot move lower.
        if (focusedPageIndex < 1)
        {
            UnityEngine.Debug.Log("At first page");
            return;
        }
        focusedPageIndex -= 1;
        DataSource.GetPage(focusedPageIndex);
    }
}
