/*
 * One page in the recycling page scroller, holding a fixed pool of material buttons that Awake
 * creates, with the count taken from MaterialButtonGridLayout.ButtonCellCount. The controller
 * first sets product names as placeholders and, once the page has snapped, sets full products. A
 * page with fewer products than buttons hides the extra buttons. A page with no data yet shows
 * every button with the name "Material".
 */
using System.Collections.Generic;
using IO.Swagger.Model;
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;

public class MaterialPageCellView : EnhancedScrollerCellView
{
    /// <summary>
    /// The page index of the data assigned last; the controller uses it as the index into its page
    /// list when forcing a refresh.
    /// </summary>
    public int PageNumberInt;
    public Text PageNumber;
    public GameObject MaterialBrowserButtonPrefab;
    public Transform MaterialBrowserButtonGrid;

    /// <summary>
    /// Any inspector value is overwritten in Awake.
    /// </summary>
    public int MaxMaterialBrowserButtons = 12;

    private List<MaterialBrowserButton> materialBrowserButtons;

    public List<MaterialBrowserButton> MaterialBrowserButtons
    {
        // The list is created on first access, so Awake can add to it without a separate setup
        // step.
        get { return materialBrowserButtons ?? (materialBrowserButtons = new List<MaterialBrowserButton>()); }
    }

    public void Awake()
    {
        MaxMaterialBrowserButtons = MaterialButtonGridLayout.ButtonCellCount();

        // Instantiate the specified number of Material buttons (since we are using a second-level recycler within the
        // Scroller CellView and can make no assumptions when testing by inspector)

        for (int i = 0; i < MaxMaterialBrowserButtons; ++i)
        {
            GameObject go = Instantiate(MaterialBrowserButtonPrefab) as GameObject;
            go.transform.SetParent(MaterialBrowserButtonGrid);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;

            MaterialBrowserButton mbb = go.GetComponent<MaterialBrowserButton>();
            MaterialBrowserButtons.Add(mbb);
        }
    }

    /// <summary>
    /// Returns the RectTransform found under the first button's favorite button at child 0.
    /// GetComponentInChildren checks that child itself first. At least one button must exist,
    /// because index 0 is read directly.
    /// </summary>
    public RectTransform GetUpdatedLikeHelpTarget()
    {
        if (MaterialBrowserButtons[0] != null)
        {
            return MaterialBrowserButtons[0].favoriteButton.transform.GetChild(0).GetComponentInChildren<RectTransform>();
        }
        return null;
    }
    
    // Typically used before the page is loaded over the network - set to placeholders
    public void SetDataWithProductNames(MaterialScrollerData data)
    {
        PageNumber.text = data.PageNumber.ToString();
        PageNumberInt = data.PageNumber;

        if (data.PageOfTreatments == null)
        {
            ResetAllMaterialBrowserButtons();
        }
        else
        {
            SetPageProductsNames(data.PageOfTreatments);
        }
    }
    
    // Typically used after the page is loaded over the network - set to buttons holding all product data
    public void SetDataWithAllProductInfo(MaterialScrollerData data)
    {
        PageNumber.text = data.PageNumber.ToString();
        PageNumberInt = data.PageNumber;

        if (data.PageOfTreatments == null)
        {
            ResetAllMaterialBrowserButtons();
        }
        else
        {
            SetPageProducts(data.PageOfTreatments);
        }
    }

    private void ResetAllMaterialBrowserButtons()
    {
        foreach (var button in MaterialBrowserButtons)
        {
            button.gameObject.SetActive(true);
            button.MaterialName = "Material";
        }
    }

    private void SetPageProductsNames(List<Product> pageOfTreatments)
    {
        int i = 0;

        // A page must not hold more products than MaxMaterialBrowserButtons, or the index goes out
        // of range.
        foreach (Product product in pageOfTreatments)
        {
            MaterialBrowserButtons[i].gameObject.SetActive(true);
            MaterialBrowserButtons[i].MaterialName = product.FriendlyName;

            i++;
        }

        HideUnnecessaryButtons(i);
    }

    private void SetPageProducts(List<Product> pageOfTreatments)
    {
        int i = 0;

        foreach (Product product in pageOfTreatments)
        {
            MaterialBrowserButtons[i].gameObject.SetActive(true);
            MaterialBrowserButtons[i].AssignedProduct = product;
            
            i++;
        }

        HideUnnecessaryButtons(i);
    }

    /// <summary>
    /// i is the number of buttons already filled. With 12 buttons and 5 products, buttons 5 to 11
    /// are hidden.
    /// </summary>
    private void HideUnnecessaryButtons(int i)
    {
        for (; i < MaxMaterialBrowserButtons; i++)
        {
            MaterialBrowserButtons[i].gameObject.SetActive(false);
        }
    }
}
