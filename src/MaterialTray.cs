/*
 * Fills the tray with one toggle button per favourite product of the displayed categories, each
 * holding that product's default selection. Show rebuilds the buttons each time it runs, and Hide
 * destroys them. Pressing a button makes its selection the ProjectEditor's current selection of
 * the same kind (surface treatment or room object) and re-syncs the other toggles. A details
 * request sets the current product and opens the details view.
 */
using System.Collections.Generic;
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tray of the project editor that holds the user's favourite products of the categories on
/// display. Pressing a product selects it in the ProjectEditor; pressing it again opens its details.
/// </summary>
public class MaterialTray : MonoBehaviour
{
    public ProjectView ProjectView;
    public ExpandableTrayModeControl TrayModeControl;
    public Transform ButtonContainer;
    public ToggleGroup ButtonToggleGroup;
    public GameObject ProductSelectionButtonPrefab;

    private List<ProductCategory.Category> categoriesDisplayed = new List<ProductCategory.Category>();
    public List<ProductCategory.Category> CategoriesDisplayed
    {
        get { return categoriesDisplayed; }
        // Assigning null stores an empty list, so Show and ProductFilter never get a null category
        // list.
        set { categoriesDisplayed = value ?? new List<ProductCategory.Category>(); }
    }

    private readonly List<ProductSelectionButton> buttons = new List<ProductSelectionButton>();

    public void SetDefaultCategoriesForProjectMode(ProjectView.ProjectViewMode mode)
    {
        // When the mode has no default choice, the previous categories stay as they are.
        UsageChoiceData choice = TrayModeControl.GetDefaultChoice(mode);
        if (choice != null)
        {
            CategoriesDisplayed = new List<ProductCategory.Category>(choice.Usages);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // With no categories the tray mode control is skipped, but buttons are still built from
        // the favourites filter.
        if (CategoriesDisplayed.Count > 0)
        {
            TrayModeControl.ShowTrayFor(CategoriesDisplayed);
        }
        CreateButtons();
    }

    public void Hide()
    {
        DestroyButtons();
        gameObject.SetActive(false);
    }

    private void CreateButtons()
    {
        // The tray rebuilds from scratch, so repeated Show calls do not stack duplicate buttons.
        DestroyButtons();

        List<Product> favorites = Singleton<GenieDataLibrary>.Instance.GetFavoriteProducts(new ProductFilter(CategoriesDisplayed));
        foreach (Product product in favorites)
        {
            GameObject buttonObject = Instantiate(ProductSelectionButtonPrefab);
            buttonObject.transform.SetParent(ButtonContainer, false);

            ProductSelectionButton button = buttonObject.GetComponent<ProductSelectionButton>();
            button.MaterialTray = this;
            button.Toggle.group = ButtonToggleGroup;
            button.OnButtonPressed = HandleButtonPressed;
            button.OnMaterialDetailsRequested = HandleMaterialDetailsRequested;
            // Each button gets a fresh default selection (for a surface treatment, its first
            // config, variation and tile pattern), not the editor's existing selection.
            button.AssignedProductSelection = product.DefaultProductSelection();
            // When the editor already holds a selection of the same kind, the new button's toggle
            // is matched against it.
            ProductSelection current = CurrentSelectionLike(button.AssignedProductSelection);
            if (current != null)
            {
                button.UpdateToggleForProductSelection(current);
            }
            buttons.Add(button);
        }
    }

    private void DestroyButtons()
    {
        foreach (ProductSelectionButton button in buttons)
        {
            // Buttons already destroyed by Unity compare equal to null and are skipped, but the
            // list is still cleared.
            if (button != null)
            {
                button.Unload();
                Destroy(button.gameObject);
            }
        }
        buttons.Clear();
    }

    // The ProjectEditor's current selection of the same kind (surface treatment or room object)
    private static ProductSelection CurrentSelectionLike(ProductSelection selection)
    {
        // Any selection that is not a SurfaceTreatmentApplication is matched against the room
        // object selection.
        if (selection is SurfaceTreatmentApplication)
        {
            return Singleton<ProjectEditor>.Instance.CurrentlySelectedSurfaceTreatmentApplication;
        }
        return Singleton<ProjectEditor>.Instance.CurrentlySelectedRoomObjectSelection;
    }

    private void HandleButtonPressed(ProductSelection selection, ProductSelectionButton pressed)
    {
        if (selection is SurfaceTreatmentApplication)
        {
            Singleton<ProjectEditor>.Instance.CurrentlySelectedSurfaceTreatmentApplication = (SurfaceTreatmentApplication)selection;
        }
        else
        {
            // A selection that is neither kind sets the room object selection to null, because of
            // the "as" cast.
            Singleton<ProjectEditor>.Instance.CurrentlySelectedRoomObjectSelection = selection as RoomObjectSelection;
        }

        // Every button except the pressed one re-checks its toggle against the new selection.
        foreach (ProductSelectionButton button in buttons)
        {
            if (button != pressed)
            {
                button.UpdateToggleForProductSelection(selection);
            }
        }
    }

    private void HandleMaterialDetailsRequested(ProductSelection selection, ProductSelectionButton button)
    {
        // The current product is set before the details view opens.
        Singleton<ProjectEditor>.Instance.CurrentlySelectedProduct = selection.Product;
        ProjectView.ShowMaterialDetails();
    }
}
