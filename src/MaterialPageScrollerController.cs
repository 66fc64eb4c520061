/*
 * Drives a horizontal paged scroller in which each cell is one page as wide as the viewport.
 * CreateInitialPage must run first, because it installs this object as the scroller's delegate. On
 * each snap the controller records the current page, shows the page number for a second, updates
 * the previous and next buttons, and raises OnPageRequested for a page that has not loaded yet.
 * The owner stores the products with HandlePageReceived, then calls ForceUpdateAllActiveCellViews
 * to show them. The Previous and Next buttons jump and then snap, which leads back into
 * ScrollerSnapped.
 */
using UnityEngine;
using System.Collections.Generic;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using IO.Swagger.Model;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MaterialPageScrollerController : MonoBehaviour, IPointerUpHandler, IEnhancedScrollerDelegate 
{
    public delegate void PageRequested(int pageNumber);

    public event PageRequested OnPageRequested;

    public delegate void UpdateLikeHelpTarget(RectTransform target);

    public event UpdateLikeHelpTarget OnUpdateLikeHelpTarget;

    private List<MaterialScrollerData> materialPageData;
    private List<MaterialScrollerData> MaterialPageData
    {
        get { return materialPageData ?? (materialPageData = new List<MaterialScrollerData>()); }
    }

    public EnhancedScroller MaterialPageScroller;
    public SliderAsScrollbar Slider;
    public ScrollRect ScrollRect;
    public MaterialPageCellView MaterialPageCellViewPrefab;

    public Button PreviousPageButton;
    public Button NextPageButton;

    public GameObject ScrollbarPageNumber;
    public Text ScrollbarPageNumberText;

    private int currentPage = -1; // enhanced scroller starts at -1 when loading with negative cellspacing
    /// <summary>
    /// Remembers only the last page requested, so repeated snaps on one unloaded page raise a
    /// single request. Returning to an earlier page that is still unloaded requests it again.
    /// </summary>
    private int lastPageRequested = -1;

    private float viewportWidth = 0f;

    /// <summary>
    /// Measured on first use and cached. A width of 0 counts as not yet measured, so it is measured
    /// again on the next read.
    /// </summary>
    private float ViewportWidth
    {
        get
        {
            if (viewportWidth == 0f)
            {
                var rectTransform = MaterialPageScroller.GetComponent<RectTransform>();
                viewportWidth = rectTransform.rect.width;                
            }
            return viewportWidth;
        }
    }

    public void CreateInitialPage()
    {
        MaterialPageData.Clear();

        // Page 0 starts as a placeholder; CreateAdditionalPages adds pages 1 to numPages-1, making
        // numPages pages in all.
        MaterialPageData.Add(new MaterialScrollerData { PageNumber = 0 });

        // The delegate must be set before ReloadData, so that the scroller asks this controller
        // for the cell count, sizes and views.
        MaterialPageScroller.Delegate = this;
        MaterialPageScroller.ReloadData(0);

        // Both page buttons stay disabled until the first snap calls UpdatePageButtons.
        SuspendPageButtons();
    }

    public void CreateAdditionalPages(int numPages)
    {
        // minus one cuz page 0 is already created
        for (int i = 1; i < numPages; i++)
        {
            MaterialPageData.Add(new MaterialScrollerData { PageNumber = i });
        }

        MaterialPageScroller.ReloadData(0);
    }

    private void OnEnable()
    {        
        // These handlers are attached only while this object is enabled and are removed in
        // OnDisable.
        MaterialPageScroller.cellViewVisibilityChanged += CellViewVisibilityChanged;
        MaterialPageScroller.scrollerSnapped += ScrollerSnapped; 
        Slider.OnSliderDone += OnScrollbarPointerUp;
    }

    private void OnDisable()
    {        
        MaterialPageScroller.cellViewVisibilityChanged -= CellViewVisibilityChanged;
        MaterialPageScroller.scrollerSnapped -= ScrollerSnapped;
        Slider.OnSliderDone -= OnScrollbarPointerUp;
    }

    #region Enhanced Scroller Delegate Methods
    public int GetNumberOfCells (EnhancedScroller scroller)
	{
        return MaterialPageData.Count;
    }

	public float GetCellViewSize (EnhancedScroller scroller, int dataIndex)
	{
        return ViewportWidth;
    }

    #endregion

    private void CalculateUpdatedLikeHelpTarget(MaterialPageCellView materialPageCellView)
    {
        RectTransform target = materialPageCellView.GetUpdatedLikeHelpTarget();
        if (OnUpdateLikeHelpTarget != null)
        {
            OnUpdateLikeHelpTarget(target);
        }
    }

    /// <summary>
    /// Cell views are recycled, so every cell handed out gets names only; full product data is
    /// applied when the scroller snaps to it.
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
        MaterialPageCellView cellView = scroller.GetCellView(MaterialPageCellViewPrefab) as MaterialPageCellView;
		cellView.SetDataWithProductNames(MaterialPageData[dataIndex]);

		return cellView;
	}

	void CellViewVisibilityChanged (EnhancedScrollerCellView cellView)
	{
        MaterialPageCellView materialPageCellView = cellView as MaterialPageCellView;
        if (materialPageCellView == null)
        {
            Debug.LogError("CellViewVisibilityChanged MaterialPageCellView = null");
        }
    }


    /// <summary>
    /// Only stores the products; visible cells change on the next snap or on
    /// ForceUpdateAllActiveCellViews. pageNum must be a valid index.
    /// </summary>
    public void HandlePageReceived(int pageNum, List<Product> pageOfTreatments)
    {
        MaterialPageData[pageNum].PageOfTreatments = pageOfTreatments;
    }

    public void OnScrollbarPointerUp(float value)
    {
        MaterialPageScroller.Snap();
    }

    public void OnScrollbarValueChanged(float value)
    {
        // The slider value maps from 0–1 onto pages. With 5 pages, 0.5 gives floor(2.5) = 2 (shown
        // as "3"), and 1.0 gives 5, which is clamped to 4.
        int pageNumber = Mathf.FloorToInt(value * MaterialPageData.Count);
        pageNumber = Mathf.Min(pageNumber, MaterialPageData.Count - 1);
        SetScrollbarPageNumber(pageNumber);
    }

    private void SetScrollbarPageNumber(int pageNumber)
    {
        ScrollbarPageNumberText.text = (pageNumber + 1).ToString();
        ScrollbarPageNumber.SetActive(true);
    }
    
    private void FadeScrollbarPageNumber()
    {
        // Each call schedules its own hide, so an earlier pending call can hide a number that was
        // shown again less than a second ago.
        LeanTween.delayedCall(1f, () =>
        {
            if (this == null)
            {
                return;
            }
            if(ScrollbarPageNumber != null)
                ScrollbarPageNumber.SetActive(false);
        });
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    #region Material Scrollview Functionality

    void ScrollerSnapped(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView)
    {
        // Pages are created in order, so PageNumber equals dataIndex.
        currentPage = MaterialPageData[dataIndex].PageNumber;
        SetScrollbarPageNumber(currentPage);
        FadeScrollbarPageNumber();
        Slider.UpdateFromScrollRect(ScrollRect);

        UpdatePageButtons();

        // A null product list means the page has not loaded yet.
        if (MaterialPageData[dataIndex].PageOfTreatments == null && lastPageRequested != currentPage) // null means loading placeholders
        {            
            lastPageRequested = currentPage;
            if (OnPageRequested != null)
            {
                OnPageRequested(currentPage);
            }
        }

        MaterialPageCellView materialPageCellView = cellView as MaterialPageCellView;
        if (materialPageCellView != null)
        {
            // Applied even while the products are still null, which resets the buttons to
            // "Material" placeholders.
            materialPageCellView.SetDataWithAllProductInfo(MaterialPageData[dataIndex]);
            CalculateUpdatedLikeHelpTarget(materialPageCellView);
        }
    }

    /// <summary>
    /// Refreshes every active page cell from the stored data, using PageNumberInt as the index,
    /// then sets the current page, scrollbar number, slider and buttons to expectedPageNumber.
    /// </summary>
    public void ForceUpdateAllActiveCellViews(int expectedPageNumber)
    {
        // bit of a hack to make sure we are really displaying the correct cell views in the correct page positions
        MaterialPageCellView[] materialPageCellViews = this.GetComponentsInChildren<MaterialPageCellView>();
        foreach (var materialPageCellView in materialPageCellViews)
        {
            if (materialPageCellView.gameObject.activeSelf)
            {
                int dataIndex = materialPageCellView.PageNumberInt;
                materialPageCellView.SetDataWithAllProductInfo(MaterialPageData[dataIndex]);
                
                CalculateUpdatedLikeHelpTarget(materialPageCellView);
            }
        }

        currentPage = expectedPageNumber;
        SetScrollbarPageNumber(currentPage);
        FadeScrollbarPageNumber();

        Slider.UpdateFromScrollRect(ScrollRect);
        UpdatePageButtons();
    }

    #endregion

    #region Page Control Micro-Browser

    public void PreviousPage()
    {
        // The page is clamped at 0, but the jump and snap still run, so pressing Previous on page
        // 0 snaps back onto page 0.
        if (currentPage > 0)
        {
            currentPage--;            
        }
        // Centers the target page with a 0.25-second ease-out tween; the snap afterwards raises
        // ScrollerSnapped, which then requests or shows the page.
        MaterialPageScroller.JumpToDataIndex(currentPage, .5f, .5f, true, EnhancedScroller.TweenType.easeOutQuad, 0.25f, () =>
        {
            OnPageJumpComplete();
        });
    }

    public void NextPage()
    {
        if (currentPage < MaterialPageData.Count - 1)
        {
            currentPage++;            
        }
        MaterialPageScroller.JumpToDataIndex(currentPage, .5f, .5f, true, EnhancedScroller.TweenType.easeOutQuad, 0.25f, () =>
        {
            OnPageJumpComplete();
        });
    }

    void OnPageJumpComplete()
    {
        MaterialPageScroller.Snap();
    }

    private void SuspendPageButtons()
    {
        PreviousPageButton.interactable = false;
        NextPageButton.interactable = false;
    }

    /// <summary>
    /// With 3 pages and page 2 current, Previous is enabled and Next is disabled; with a single
    /// page both are disabled.
    /// </summary>
    private void UpdatePageButtons()
    {
        if (currentPage <= 0)
        {
            PreviousPageButton.interactable = false;
        }
        else
        {
            PreviousPageButton.interactable = true;
        }

        if (currentPage >= MaterialPageData.Count - 1)
        {
            NextPageButton.interactable = false;
        }
        else
        {
            NextPageButton.interactable = true;
        }
    }

    #endregion
}
