/*
 * Shows one furniture product as a toggle with a thumbnail and keeps that toggle in step with the
 * product selected in ProjectEditor. Assigning AssignedFurnitureType loads the thumbnail and turns
 * the toggle on if it matches the current product. HandleProductChanged later turns the toggle on
 * or off without firing its first persistent listener. FurnitureTypeSelected reports only a change
 * from off to on through OnButtonPressed, and the subscription to product changes lasts only while
 * the object is enabled.
 */
using System;
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class FurnitureSelectionButton : MonoBehaviour
{
    public Action<RoomObjectDefinition, FurnitureSelectionButton> OnButtonPressed;

	internal MaterialTray MaterialTray;
	private bool currentlySelected;
    public RawImage TextureImage;
    public Image AddFurnitureIndicator;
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

    private LayoutElement layout;
    public LayoutElement Layout
    {
        get
        {
            if (layout == null)
            {
                layout = gameObject.GetComponent<LayoutElement>();
            }

            return layout;
        }
    }

    void OnEnable()
    {
        ProjectEditor.OnSelectedProductChanged += HandleProductChanged;
    }

    void SetToggleValueWithoutFiringEvent(bool value)
    {
        // Mutes the first persistent onValueChanged listener while isOn changes and then restores
        // it as runtime-only, so matching the outside selection does not invoke that listener.
        Toggle.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
        Toggle.isOn = value;
		currentlySelected = value;
        Toggle.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
    }

    void OnDisable()
    {
        ProjectEditor.OnSelectedProductChanged -= HandleProductChanged;
    }

    public void Unload()
    {
        if (AssignedFurnitureType != null && AssignedFurnitureType.HeroImage != null)
            AssignedFurnitureType.HeroImage.UnloadThumbnail();
    }

    void HandleProductChanged(Product selectedFurnitureType)
    {
        if (AddFurnitureIndicator != null)
        {
            // The indicator shows only when no product is selected.
            AddFurnitureIndicator.enabled = selectedFurnitureType == null;
        }

        // AssignedFurnitureType must be set before a product change arrives, because its Id is
        // read here.
        if (selectedFurnitureType != null && AssignedFurnitureType.Id.Equals(selectedFurnitureType.Id))
        {
            if (Toggle.isOn == false)
            {
                SetToggleValueWithoutFiringEvent(true);
            }
        }
        else if (Toggle.isOn == true)
        {
			// A Unity toggle group normally refuses to turn its last toggle off, so switching off
			// is allowed only for this one change.
			Toggle.group.allowSwitchOff = true;
            SetToggleValueWithoutFiringEvent(false);
			Toggle.group.allowSwitchOff = false;
		}
    }

    // AssignedFurnitureType is set externally
    private RoomObjectDefinition assignedFurnitureType;
    public RoomObjectDefinition AssignedFurnitureType
    {
        get
        {
            return assignedFurnitureType;
        }
        set
        {
            assignedFurnitureType = value;

            if (Singleton<ProjectEditor>.Instance.CurrentlySelectedProduct != null && Singleton<ProjectEditor>.Instance.CurrentlySelectedProduct.Id.Equals(assignedFurnitureType.Id))
            {
                // Here isOn is set directly, so the listener can fire; the flag lets
                // FurnitureTypeSelected skip the help affirmation during this assignment.
                isFurnitureTypeBeingAssignedAtStartup = true;
                Toggle.isOn = true;
                currentlySelected = true;
                isFurnitureTypeBeingAssignedAtStartup = false;
            }

			assignedFurnitureType.HeroImage.LoadThumbnail((

				Texture2D tileTexture) => {

				// Unity's overloaded == makes a destroyed button compare equal to null, so a
				// thumbnail that arrives after destruction is dropped.
				if(this == null || TextureImage == null)
				{
					Debug.Log("Destroyed - but being accessed");
					return;
				}
                TextureImage.texture = tileTexture;

			});
        }
    }

    public static SequenceHelpAffirmation OnSequenceTileHelpAffirmation;

    private bool isFurnitureTypeBeingAssignedAtStartup;

    public void FurnitureTypeSelected(bool isSelected)
    {
        // Reports only a change from off to on; repeated true calls and deselections just update
        // currentlySelected.
        if (currentlySelected == false &&
            isSelected == true &&
            OnButtonPressed != null)
        {
            OnButtonPressed(AssignedFurnitureType, this);

            // Prevent double firing of the tile select affirmation 
            // at project load.
            if (isFurnitureTypeBeingAssignedAtStartup == false && 
                OnSequenceTileHelpAffirmation != null)
                OnSequenceTileHelpAffirmation(0);
        }
        currentlySelected = isSelected;
    }
}
