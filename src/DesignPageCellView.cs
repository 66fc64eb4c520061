/*
 * A scroller cell that shows one page of design inspiration cards. Awake builds a fixed set of
 * cards once, sized by the grid layout's cell count, and the cell reuses them for every page it is
 * given: cards for the page's designs are shown and filled, and the rest are hidden. A page with
 * no design list shows every card with a placeholder name.
 */
using EnhancedUI.EnhancedScroller;
using IO.Swagger.Model;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DesignPageCellView : EnhancedScrollerCellView
{
    public int PageNumberInt;
    public Text PageNumber;

    public GameObject InspirationCardPrefab;
    public Transform InspirationCardGrid;

    private List<InspirationCard> designBrowserButtons;
    /// <summary>
    /// Created lazily so Awake can add cards before anything else touches the list.
    /// </summary>
    public List<InspirationCard> InspirationCards
    {
        get
        {
            if (designBrowserButtons == null)
            {
                designBrowserButtons = new List<InspirationCard>();
            }
            return designBrowserButtons;
        }
    }

    /// <summary>
    /// Only a default; Awake replaces it with the grid layout's cell count before any card is made.
    /// </summary>
    public int MaxInspirationCards = 8;

    public void Awake()
    {
        MaxInspirationCards = DesignButtonGridLayout.ButtonCellCount();
        for (int i = 0; i < MaxInspirationCards; i++)
        {
            GameObject DesignCategoryCard = (GameObject)GameObject.Instantiate(InspirationCardPrefab);
            DesignCategoryCard.transform.SetParent(InspirationCardGrid);
            DesignCategoryCard.transform.localScale = Vector3.one;
            DesignCategoryCard.transform.localPosition = Vector3.zero;
            DesignCategoryCard.transform.localRotation = Quaternion.identity;

            InspirationCard DesignBrowserButtonScript = DesignCategoryCard.GetComponent<InspirationCard>();
            InspirationCards.Add(DesignBrowserButtonScript);
        }
    }

    public RectTransform GetUpdatedLikeHelpTarget()
    {
        if (InspirationCards[0] != null)
        {
            // Goes into the first card's favorite button, takes its first child and returns the
            // first RectTransform at or below that child.
            return InspirationCards[0].FavoriteButton.transform.GetChild(0).GetComponentInChildren<RectTransform>();
        }
        return null;
    }

    #region Public Methods

    /// <summary>
    /// Both setters record the page number and differ only in what each card receives: a title
    /// alone here, the whole inspiration in SetDataWithAllDesignInfo.
    /// </summary>
    public void SetDataWithDesignNames(DesignScrollerData data)
    {
        PageNumber.text = data.PageNumber.ToString();
        PageNumberInt = data.PageNumber;

        if (data.PageOfDesigns == null)
        {
            ResetAllInspirationCards();
            return;
        }

        SetPageDesignsNames(data.PageOfDesigns);
    }

    public void SetDataWithAllDesignInfo(DesignScrollerData data)
    {
        PageNumber.text = data.PageNumber.ToString();
        PageNumberInt = data.PageNumber;

        if (data.PageOfDesigns == null)
        {
            ResetAllInspirationCards();
            return;
        }

        SetPageDesigns(data.PageOfDesigns);
    }

    #endregion

    #region Helper Functions

    /// <summary>
    /// All cards are shown, none hidden, so a page without data still fills the grid with
    /// placeholders.
    /// </summary>
    private void ResetAllInspirationCards()
    {
        foreach (InspirationCard inspirationCard in InspirationCards)
        {
            inspirationCard.gameObject.SetActive(true);
            inspirationCard.DesignName = "Design";
        }
    }

    /// <summary>
    /// Pages must hold at most MaxInspirationCards designs, since each design takes the next card
    /// by index. With 8 cards and 5 designs, cards 0 to 4 are filled and HideUnnecessaryButtons(5)
    /// hides 5 to 7.
    /// </summary>
    private void SetPageDesignsNames(List<DesignInspiration> pageOfDesigns)
    {
        int buttonNumber = 0;

        foreach (DesignInspiration designInspiration in pageOfDesigns)
        {
            InspirationCards[buttonNumber].gameObject.SetActive(true);

            InspirationCards[buttonNumber].DesignName = designInspiration.Title;

            buttonNumber++;
        }

        HideUnnecessaryButtons(buttonNumber);
    }

    private void SetPageDesigns(List<DesignInspiration> pageOfDesigns)
    {
        int buttonNumber = 0;

        foreach (DesignInspiration designInspiration in pageOfDesigns)
        {
            InspirationCards[buttonNumber].gameObject.SetActive(true);

            InspirationCards[buttonNumber].DesignInspiration = designInspiration;
            buttonNumber++;
        }

        HideUnnecessaryButtons(buttonNumber);
    }

    /// <summary>
    /// Hides every card from index i to the end; with i equal to MaxInspirationCards nothing is
    /// hidden.
    /// </summary>
    private void HideUnnecessaryButtons(int i)
    {
        for (; i < MaxInspirationCards; i++)
        {
            InspirationCards[i].gameObject.SetActive(false);
        }
    }

    #endregion
}
