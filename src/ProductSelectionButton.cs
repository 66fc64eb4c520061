using System;
using System.Collections.Generic;
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;



[RequireComponent(typeof(Toggle))]
public class ProductSelectionButton : MonoBehaviour
{

    internal MaterialTray MaterialTray;

    /// <summary>
    /// Used to track if a user has selected this button when it was not already selected
    /// </summary>
    private bool currentlySelected;

    public RawImage TextureImage;

    public ProductSelectionExtraInfo ExtraInfoPopout;

    public GameObject FavoriteButton;

    public bool IsNullMaterial;

    private Toggle toggle;
    public Toggle Toggle
    {
        get
        {
            if (toggle == null)
            {
                toggle = GetComponent<Toggle>();
            }

            return toggle;
        }
    }

    public Action<ProductSelection, ProductSelectionButton> OnButtonPressed;
    public Action<ProductSelection, ProductSelectionButton> OnMaterialDetailsRequested;

    /// <summary>
    /// Change the Toggle value without generating wasted callbacks (which causes a stack overflow because its async)
    /// </summary>
    /// <param name="value">Value.</param>
    private void SetToggleValueWithoutFiringEvent(bool value)
    {
        Toggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.Off);
        Toggle.isOn = value;
        Toggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
    }

    private ProductSelection assignedProductSelection;

    #region SequenceHelp
    public static SequenceHelpAffirmation OnSequenceTileHelpAffirmation;
    private bool isSurfaceTreatmentBeingAssignedAtStartup;
    #endregion

    /// <summary>
    /// Unloads the thumbnails that take up a lot of memory for this Product.
    /// </summary>
    public void Unload()
    {
        if (AssignedProductSelection != null && AssignedProductSelection.Product != null && AssignedProductSelection.Product.HeroImage != null)
        {
            AssignedProductSelection.Product.HeroImage.UnloadThumbnail();
        }
    }

    private void ShowExtraInfo(bool shouldShow)
    {
        if (shouldShow)
        {
            if (!IsNullMaterial)
            {
                ExtraInfoPopout.gameObject.SetActive(true);
                FavoriteButton.SetActive(true);
            }
        }
        else
        {
            ExtraInfoPopout.gameObject.SetActive(false);
            FavoriteButton.SetActive(false);
        }
    }

    /// <summary>
    /// Return true if this button is the one currently selected
    /// </summary>
    /// <value><c>true</c> if this instance is focused; otherwise, <c>false</c>.</value>
    public bool IsFocused
    {
        get
        {
            return Toggle.isOn;
        }
    }
    public bool UpdateToggleForProductSelection(ProductSelection selectedProductSelection)
    {
        //Update the assigned product selection with more info. Useful on Select or High Traffic without a surface treatment.
        if (AssignedProductSelection != null)
        {
            AssignedProductSelection = AssignedProductSelection.InheritCommonProperties(selectedProductSelection);
            ExtraInfoPopout.AssignedProductSelection = AssignedProductSelection;
        }

        if (AssignedProductSelection != null && selectedProductSelection != null && AssignedProductSelection.Product.Id.Equals(selectedProductSelection.Product.Id))
        {
            if (!Toggle.isOn)
            {
                Toggle.isOn = true;
            }
            return true;
        }
        else if (Toggle.isOn)
        {
            Toggle.group.allowSwitchOff = true;
            Toggle.isOn = false;
            Toggle.group.allowSwitchOff = false;
        }
        return false;
    }


    public ProductSelection AssignedProductSelection
    {
        get
        {
            return assignedProductSelection;
        }
        set
        {
            assignedProductSelection = value;
            ExtraInfoPopout.AssignedProductSelection = assignedProductSelection;
            UpdateThumbnail();

            if ((ProjectEditor.Instance.CurrentlySelectedSurfaceTreatmentApplication != null &&
                    ProjectEditor.Instance.CurrentlySelectedSurfaceTreatmentApplication.Id.Equals(assignedProductSelection.Id)) ||
                (ProjectEditor.Instance.CurrentlySelectedRoomObjectSelection != null &&
                    ProjectEditor.Instance.CurrentlySelectedRoomObjectSelection.Id.Equals(assignedProductSelection.Id)))
            {
                isSurfaceTreatmentBeingAssignedAtStartup = true;
                Toggle.isOn = true; //Will Fire the OnButtonClick event, which we dont want during the coloring in of the button.
                isSurfaceTreatmentBeingAssignedAtStartup = false;
            }
        }
    }

    private void UpdateThumbnail()
    {
        if (AssignedProductSelection != null && AssignedProductSelection.Product != null && AssignedProductSelection.Product.HeroImage != null)
        {
            ApplicationModel.Instance.ShowBusy();
            AssignedProductSelection.Product.HeroImage.LoadThumbnail(tileTexture =>
                {
                    ApplicationModel.Instance.DismissBusy();

                    if (this == null)
                        return;

                    if (tileTexture == null)
                    {
                        Debug.LogWarning("Missing treatment: Unable to load tile texture for surface treatment: " + AssignedProductSelection.Product.FriendlyName + ". You may have a treatment in a project that has been deleted elsewhere.");
                    }
                    else
                    {
                        TextureImage.texture = tileTexture;
                    }
                });
            return;
        }
    }

    /// <summary>
    /// Called by the button when the button is on click/pressed/selected by user. This usually turns on the Product Selection button
    /// </summary>
    /// <param name="isSelected">If set to <c>true</c> is selected.</param>
    public void MaterialSelected(bool isSelected)
    {
        if (!currentlySelected && isSelected)
        {
            if (OnButtonPressed != null)
            {
                OnButtonPressed(AssignedProductSelection, this);
                if (!isSurfaceTreatmentBeingAssignedAtStartup)
                {
                    if (OnSequenceTileHelpAffirmation != null)
                        OnSequenceTileHelpAffirmation(0);
                }
            }
        }
        else if (currentlySelected && isSelected && !IsNullMaterial)
        {
            if (OnMaterialDetailsRequested != null)
            {
                OnMaterialDetailsRequested(AssignedProductSelection, this);
            }
        }

        currentlySelected = isSelected;
        ShowExtraInfo(isSelected);
    }

    /// <summary>
    /// Called when the Favorite button shown on hover in a product tile is clicked.
    /// </summary>
    public void UnFavoriteButtonPressed()
    {
        List<ProductCategory.Category> categoryToSearch = new List<ProductCategory.Category>();
        categoryToSearch.Add(AssignedProductSelection.Product.CategoryAsEnum());

        //If this is in the saved projects, do not remote it.
        List<Product> savedProductForCategory = ProjectEditor.Instance.Projects.CurrentProject.GetProducts(true,false,categoryToSearch);

        if (!savedProductForCategory.Contains(AssignedProductSelection.Product) &&
            !ProjectEditor.Instance.RoomPainter.CurrentEditSessionContainsProduct(AssignedProductSelection.Product) &&
            !ProjectEditor.Instance.CurrentRoomObjectManager.CurrentEditSessionContainsProduct(AssignedProductSelection.Product))
        {
            GenieDataLibrary.Instance.SetFavoriteProduct(AssignedProductSelection.Product, false);
            if (AssignedProductSelection is SurfaceTreatmentApplication)
            {
                ProjectEditor.Instance.CurrentlySelectedSurfaceTreatmentApplication = null;
            }
            else if (AssignedProductSelection is RoomObjectSelection)
            {
                ProjectEditor.Instance.CurrentlySelectedRoomObjectSelection = null;
            }
            Destroy(gameObject);
        }
    }

}
