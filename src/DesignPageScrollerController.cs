/*
 * Runs a paged design browser on an EnhancedScroller, one viewport-wide cell per page from a list
 * of DesignScrollerData, and loads each page's designs only when needed. CreateInitialPage must
 * run first because it makes this object the scroller's delegate. CreateAdditionalPages then
 * appends the remaining pages. On each snap, ScrollerSnapped records the current page, refreshes
 * the page badge, slider and arrow buttons, and raises OnPageRequested if that page has no designs
 * yet. The caller answers through HandlePageReceived and then ForceUpdateAllActiveCellViews. Arrow
 * jumps and slider releases both end in Snap, so they take the same path.
 */
using System.Collections.Generic;
using UnityEngine;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using IO.Swagger.Model;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DesignPageScrollerController : MonoBehaviour, IPointerUpHandler, IEnhancedScrollerDelegate
{
    /// <summary>
    /// Backing list with one entry per page. After CreateInitialPage and then
    /// CreateAdditionalPages, each entry's index equals its PageNumber.
    /// </summary>
    private List<DesignScrollerData> designPageData;

    /// <summary>
    /// Created on first use, so any member can read it before CreateInitialPage runs.
    /// </summary>
    private List<DesignScrollerData> DesignPageData
    {
        get
        {
            if (designPageData == null)
            {
                designPageData = new List<DesignScrollerData>();
            }
            return designPageData;
        }
    }

    public EnhancedScroller DesignPageScroller;
    public SliderAsScrollbar Slider;
    public ScrollRect ScrollRect;
    public DesignPageCellView DesignPageCellViewPrefab;
    public Button PreviousPageButton;
    public Button NextPageButton;
    public GameObject ScrollbarPageNumber;
    public Text ScrollbarPageNumberText;

    public delegate void PageRequested(int pageNumber);
    public event PageRequested OnPageRequested;

    public delegate void UpdateLikeHelpTarget(RectTransform target);
    public event UpdateLikeHelpTarget OnUpdateLikeHelpTarget;

    private float viewportWidth;
    /// <summary>
    /// Cached after the first non-zero read of the scroller's own width, so every page cell is
    /// exactly one viewport wide. A width of zero, as before layout, is read again on the next
    /// call.
    /// </summary>
    private float ViewportWidth
    {
        get
        {
            if(viewportWidth == 0f)
            {
                viewportWidth = DesignPageScroller.GetComponent<RectTransform>().rect.width;
            }

            return viewportWidth;
        }
    }

    /// <summary>
    /// A value of -1 means no page has been snapped or requested yet.
    /// </summary>
    private int currentPage = -1;
    private int lastPageRequested = -1;

    public void CreateInitialPage()
    {
        DesignPageData.Clear();
        DesignPageData.Add(
            new DesignScrollerData
            {
                PageNumber = 0
            }
        );
        // The delegate must be set before ReloadData, which asks it for the cell count, sizes and
        // views.
        DesignPageScroller.Delegate = this;
        DesignPageScroller.ReloadData(0f);

        // The arrow buttons stay disabled until the first snap runs UpdatePageButtons.
        SuspendPageButtons();
    }

    /// <summary>
    /// Appends pages 1 to numPages-1 after page 0. For numPages 3 it adds pages 1 and 2; a count of
    /// 1 or less adds nothing but still reloads.
    /// </summary>
    public void CreateAdditionalPages(int numPages)
    {
        // first page already created
        for(int i = 1; i < numPages; ++i)
        {
            DesignPageData.Add(
                new DesignScrollerData
                {
                    PageNumber = i
                }
            );
        }
        DesignPageScroller.ReloadData(0f);
    }


    /// <summary>
    /// Each hookup here is undone in OnDisable, so a disabled controller receives no snap or slider
    /// callbacks.
    /// </summary>
    void OnEnable()
    {
        DesignPageScroller.cellViewVisibilityChanged += CellViewVisibilityChanged;
        DesignPageScroller.scrollerSnapped += ScrollerSnapped;
        Slider.OnSliderDone += OnScrollbarPointerUp;
    }

    void OnDisable()
    {
        DesignPageScroller.cellViewVisibilityChanged -= CellViewVisibilityChanged;
        DesignPageScroller.scrollerSnapped -= ScrollerSnapped;
        Slider.OnSliderDone -= OnScrollbarPointerUp;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return DesignPageData.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return ViewportWidth;
    }

    void CalculateUpdatedLikeHelpTarget(DesignPageCellView designPageCellView)
    {
        RectTransform updatedLikeHelpTarget = designPageCellView.GetUpdatedLikeHelpTarget();
        if(OnUpdateLikeHelpTarget != null)
        {
            OnUpdateLikeHelpTarget(updatedLikeHelpTarget);
        }
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // Cells are recycled by the scroller. This pass sets only the design names; full design
        // info is applied to the snapped cell in ScrollerSnapped.
        DesignPageCellView cellView = scroller.GetCellView(DesignPageCellViewPrefab) as DesignPageCellView;
        cellView.SetDataWithDesignNames(DesignPageData[dataIndex]);
        return cellView;
    }

    private void CellViewVisibilityChanged(EnhancedScrollerCellView cellView)
    {
        DesignPageCellView dpcv = cellView as DesignPageCellView;
        if (dpcv == null)
        {
            Debug.LogError("CellViewVisibilityChanged DesignPageCellView = null");
        }
    }

    public void HandlePageReceived(int pageNum, List<DesignInspiration> pageOfDesigns)
    {
        // pageNum indexes DesignPageData directly, so it must be an existing page. No visible cell
        // is refreshed here; ForceUpdateAllActiveCellViews does that.
        DesignPageData[pageNum].PageOfDesigns = pageOfDesigns;
    }

    public void OnScrollbarPointerUp(float value)
    {
        DesignPageScroller.Snap();
    }

    /// <summary>
    /// Maps a slider value in 0..1 to a page. With 4 pages, 0.6 gives floor(2.4) = 2 and shows "3".
    /// A value of 1.0 gives 4, which Min clamps to the last index, 3.
    /// </summary>
    public void OnScrollbarValueChanged(float value)
    {
        int calculatedPage = Mathf.FloorToInt(value * DesignPageData.Count);
        calculatedPage = Mathf.Min(calculatedPage, DesignPageData.Count - 1);
        SetScrollbarPageNumber(calculatedPage);
    }

    private void SetScrollbarPageNumber(int pageNumber)
    {
        ScrollbarPageNumberText.text = (pageNumber + 1).ToString();
        ScrollbarPageNumber.SetActive(true);
    }

    /// <summary>
    /// Hides the page number badge one second later through a LeanTween delayed call.
    /// </summary>
    private void FadeScrollbarPageNumber()
    {
        LeanTween.delayedCall(1f, () =>
        {
            // may be null on a scene transition
            if (this == null)
            {
                return;
            }
            if (ScrollbarPageNumber != null)
            {
                ScrollbarPageNumber.SetActive(false);
            }
        });
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        
    }

    /// <summary>
    /// Runs on every snap, including those after slider release and arrow jumps.
    /// </summary>
    void ScrollerSnapped(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView)
    {
        currentPage = DesignPageData[dataIndex].PageNumber;

        SetScrollbarPageNumber(currentPage);
        FadeScrollbarPageNumber();

        Slider.UpdateFromScrollRect(ScrollRect);
        UpdatePageButtons();

        // Asks for contents only when the page is unloaded. lastPageRequested blocks a second
        // request while the same page snaps again before its data arrives. It holds only the
        // latest request, so going back to an earlier unloaded page requests that page again.
        if (DesignPageData[dataIndex].PageOfDesigns == null && lastPageRequested != currentPage)
        {
            lastPageRequested = currentPage;
            if (OnPageRequested != null)
            {
                OnPageRequested(currentPage);
            }
        }

        DesignPageCellView dpcv = cellView as DesignPageCellView;
        if (dpcv != null)
        {
            // Only the snapped cell gets full design info, and that cell then supplies the updated
            // like help target to listeners.
            dpcv.SetDataWithAllDesignInfo(DesignPageData[dataIndex]);

            CalculateUpdatedLikeHelpTarget(dpcv);
        }
    }

    public void ForceUpdateAllActiveCellViews(int expectedPageNumber)
    {
        // Refreshes each active child cell from its own PageNumberInt, which must be a valid index
        // into DesignPageData. It then takes the current page from the caller instead of waiting
        // for a snap.
        DesignPageCellView[] cellViews = GetComponentsInChildren<DesignPageCellView>();
        foreach(DesignPageCellView cellView in cellViews)
        {
            if(cellView.gameObject.activeSelf)
            {
                int page = cellView.PageNumberInt;
                cellView.SetDataWithAllDesignInfo(DesignPageData[page]);

                CalculateUpdatedLikeHelpTarget(cellView);
            }
        }
        currentPage = expectedPageNumber;
        SetScrollbarPageNumber(currentPage);
        FadeScrollbarPageNumber();
        Slider.UpdateFromScrollRect(ScrollRect);
        UpdatePageButtons();
    }

    public void PreviousPage()
    {
        if (currentPage > 0)
        {
            --currentPage;
        }

        // Centres the target cell with a 0.25 s ease-out tween; on page 0 it jumps to the same
        // page again. The jump ends in Snap, so ScrollerSnapped sets currentPage and the buttons
        // afresh.
        DesignPageScroller.JumpToDataIndex(currentPage, .5f, .5f, true, EnhancedScroller.TweenType.easeOutQuad, 0.25f, OnPageJumpComplete);
    }

    public void NextPage()
    {
        if(currentPage < DesignPageData.Count - 1)
        {
            ++currentPage;
        }

        DesignPageScroller.JumpToDataIndex(currentPage, .5f, .5f, true, EnhancedScroller.TweenType.easeOutQuad, 0.25f, OnPageJumpComplete);
    }

    void OnPageJumpComplete()
    {
        DesignPageScroller.Snap();
    }

    private void SuspendPageButtons()
    {
        PreviousPageButton.interactable = false;
        NextPageButton.interactable = false;
    }

    /// <summary>
    /// With 3 pages: page 0 disables Previous only, page 2 disables Next only, and page 1 enables
    /// both. With a single page, both are off.
    /// </summary>
    private void UpdatePageButtons()
    {
        if(currentPage <= 0)
        {
            PreviousPageButton.interactable = false;
        }
        else
        {
            PreviousPageButton.interactable = true;
        }

        if(currentPage >= DesignPageData.Count - 1)
        {
            NextPageButton.interactable = false;
        }
        else
        {
            NextPageButton.interactable = true;
        }
    }
}

/// <summary>
/// One page entry. PageOfDesigns stays null until HandlePageReceived fills it.
/// </summary>
public class DesignScrollerData
{
    public int PageNumber;
    public List<DesignInspiration> PageOfDesigns;
}
