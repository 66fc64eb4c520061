/*
 * Drives furniture editing in the room view. Enabling it prepares the toolbar and floating icons,
 * selects a default furniture object and subscribes to the tap and pinch panels; disabling it
 * undoes these steps and clears the selection. Taps select or drop the current object, and a
 * one-finger drag moves it through the room object manager. Finishing a drag completes the move
 * and records an undo step. The drag handlers leave alone any gesture started from the rotate or
 * scale buttons, and the inherited currentGestureType is the state that links all the handlers.
 */
using System;
using UnityEngine;
using TouchScript.Gestures;
using IO.Swagger.Model;

public class FurnitureEditorViewComponent : RoomObjectEditorViewComponent
{
    public FurnitureIconsTrack3DObject FloatingIconsTracker;
    public ContextToolbar FurnitureToolbar;

    /// <summary>
    /// Prevents the handlers from being subscribed twice and prevents removal of handlers that were
    /// never added.
    /// </summary>
    private bool registered;

    protected override void OnEnable()
    {
        base.OnEnable();

		FurnitureToolbar.Setup();

        // ---
        // Icons Setup

        FloatingIconsTracker.Initialise(Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.RoomObjectsCamera);

        // ---

        // Select the first available furniture.
        RequestDefaultEditableFurniture();

        // Register for events.
        RegisterListeners();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

		FurnitureToolbar.Teardown();

		if(Singleton<ProjectEditor>.Instance != null)
		{
			// The null check covers the case where the component is disabled after the
			// ProjectEditor singleton is gone.
			Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject = null;
		}
		// Resets the gesture state so that a drag interrupted by disabling does not carry over to
		// the next enable.
		currentGestureType = RoomObjectEditorViewComponent.GestureType.NONE;

        UnRegisterListeners();
    }

    public void DoneFurniture()
    {
        Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject = null;
    }

    protected override void WillAppear(bool immediate)
    {
        AttemptShowIntroDialog(null);

        if (Singleton<ProjectEditor>.Instance.SharedRoomInstance != null)
        {
            // Replaces the shared room's visibility settings every time the view appears; if there
            // is no shared room, nothing changes.
            RoomVisibilityController controller = new RoomVisibilityController(new WallVisibiltyFlags(false, false, true, false, false),
                                                                               RoomVisibilityController.ObjectVisibility.Transparent,
                                                                               RoomVisibilityController.ObjectVisibility.Opaque);
            Singleton<ProjectEditor>.Instance.SharedRoomInstance.VisibilitySettings = controller;
        }
    }

    #region listening

    void RegisterListeners()
    {
        // Also activates the pinch panel so it receives touches; if there is no pinch panel,
        // nothing is subscribed and registered stays false.
        if (!registered && PinchPanel != null)
        {
            PinchPanel.gameObject.SetActive(true);
            PinchPanel.TransformStarted += PinchPanel_TransformStarted;
            PinchPanel.Transformed += PinchPanel_Transformed;
            PinchPanel.TransformCompleted += PinchPanel_TransformCompleted;

            TapPanel.Tapped += TapPanel_Tapped;
            registered = true;
        }
    }

    void UnRegisterListeners()
    {
		if (registered)
		{
			// Releases the icon tracker that OnEnable initialised.
			FloatingIconsTracker.Deinitialise();

			if (PinchPanel != null)
			{
				PinchPanel.TransformStarted -= PinchPanel_TransformStarted;
				PinchPanel.Transformed -= PinchPanel_Transformed;
				PinchPanel.TransformCompleted -= PinchPanel_TransformCompleted;

				TapPanel.Tapped -= TapPanel_Tapped;
				PinchPanel.gameObject.SetActive(false);
				registered = false;
			}
		}
    }
    #endregion listening

    #region touch handling

    void TapPanel_Tapped(object sender, EventArgs e)
    {
        // Only furniture under the tap position is considered.
        RoomObject roomObject = GetRoomObjectHit(TapPanel.ScreenPosition, "Furniture");

        if (roomObject == null)
        {
            // Tapping empty space deselects only when idle or after a one-finger move, so a tap
            // that ends a rotate or scale started from a button keeps the selection.
            if (currentGestureType == RoomObjectEditorViewComponent.GestureType.NONE || currentGestureType == RoomObjectEditorViewComponent.GestureType.ONEFINGERMOVE)
            {
                Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject = null;
                currentGestureType = RoomObjectEditorViewComponent.GestureType.NONE;
            }
        }
        else if (roomObject != Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject)
        {
            // Tapping the object that is already selected changes neither the selection nor the
            // gesture state; tapping a different object selects it and resets any gesture state.
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject = roomObject;
            currentGestureType = RoomObjectEditorViewComponent.GestureType.NONE;
        }
    }

    bool RequestDefaultEditableFurniture()
    {
        // Asks the manager for a default furniture object; if there is none, the method returns
        // false and changes nothing.
        RoomObject roomObject = Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.RequestDefaultEditableRoomObjectOfCategory(ProductCategory.Category.Furniture);

        if (roomObject != null)
        {
            currentGestureType = RoomObjectEditorViewComponent.GestureType.NONE;
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject = roomObject;
            return true;
        }

        return false;
    }

    void PinchPanel_TransformStarted(object sender, EventArgs e)
    {
        // Only do these next pinch steps when using default gestures.
        bool isPerformingGestureViaButtonComponent = (currentGestureType == GestureType.ONEFINGERROTATEVIABUTTON || 
                                                            currentGestureType == GestureType.ONEFINGERSCALEVIABUTTON);

        if (isPerformingGestureViaButtonComponent)
            return;

        // A single finger selects whatever furniture lies under the touch, clearing the selection
        // if nothing is there, and on a hit it starts a move at once.
        if (TouchScript.TouchManager.Instance.NumberOfTouches == 1)
        {
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject = GetRoomObjectHit(TapPanel.ScreenPosition, "Furniture");

            if (Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject != null)
            {
                currentGestureType = GestureType.ONEFINGERMOVE;
                
                Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject.HandleMoveStart(Vector3.zero, null);
                CallTouchStart();
            }
        }
    }

    void PinchPanel_Transformed(object sender, EventArgs e)
    {
        // Only do these next transform steps when using default gestures.
        bool isPerformingGestureViaButtonComponent = (currentGestureType == GestureType.ONEFINGERROTATEVIABUTTON || 
                                                            currentGestureType == GestureType.ONEFINGERSCALEVIABUTTON);
        
        if (isPerformingGestureViaButtonComponent)
            return;

        if (Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject != null &&
            TouchScript.TouchManager.Instance.NumberOfTouches == 1)
        {
            // Catches drags whose start did not enter move mode, such as a drag that began with
            // two touches, and starts the touch callbacks once.
            if (currentGestureType != GestureType.ONEFINGERMOVE)
            {
                CallTouchStart();
                currentGestureType = GestureType.ONEFINGERMOVE;
            }

            // Runs on every transform update while one finger moves the selection, handing the
            // selected object to the manager.
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.HandleRoomObjectMoveRequest(Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject);
        }
    }

    void PinchPanel_TransformCompleted(object sender, EventArgs e)
    {
        // An undo step is recorded only for a completed one-finger move, not for rotations or
        // scales driven by the buttons.
        if (Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject != null && currentGestureType == GestureType.ONEFINGERMOVE)
        {
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject.HandleMoveComplete();
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.PushUndoableCommand();
        }

        if (currentGestureType == GestureType.ONEFINGERMOVE)
            currentGestureType = GestureType.NONE;
		
		// CallTouchEnd runs even when no move took place.
		CallTouchEnd ();
    }

    #endregion touch handling
}
