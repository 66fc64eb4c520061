/*
 * Drives counter editing with touch input. On enable it prepares the toolbar and floating icons,
 * selects a default editable counter, and subscribes to three gesture buttons and to the pinch and
 * tap panels; on disable it removes those handlers. Taps select or clear the counter under the
 * finger, and a one-finger drag on the pinch panel moves the selected counter. Pressing the lift
 * or scale buttons hooks the global touch-moved and touch-ended events until that touch ends. The
 * shared currentGestureType field decides between these paths, and each completed move, lift or
 * scale pushes an undoable command.
 */
using System.Linq;
using UnityEngine;
using TouchScript;
using TouchScript.Gestures;
using TouchScript.Hit;
using TouchScript.Layers;

public class CounterEditorViewComponent : RoomObjectEditorViewComponent
{
    /// <summary>
    /// Dead zone in screen pixels. A scale drag must pass this distance on either axis before an
    /// axis is chosen, and the same amount is taken off the drag before it becomes a size change.
    /// </summary>
    protected const float MIN_DIST_TO_COUNT_SCALE_START = 10.0f;
    /// <summary>
    /// Largest size change for one drag. It is reached when the movement beyond the dead zone
    /// equals half the screen width or height.
    /// </summary>
    protected const float MAX_SCALE_CHANGE_CM_PER_GESTURE = 200.0f;

    public CounterToolbar CounterToolbar;
    public CounterIconsTrack3DObject FloatingIconsTracker;
    public GestureButton LiftGestureButton;
    public GestureButton PrimaryScaleGestureButton;
    public GestureButton SecondaryScaleGestureButton;

    /// <summary>
    /// Axis of the current scale drag. It stays Unset until the drag leaves the dead zone, then
    /// stays fixed until the next button press.
    /// </summary>
    private enum ScaleDir { Vertical, Horizontal, Unset }
    /// <summary>
    /// Object being scaled: the selected counter for the primary button, or its extendable
    /// sub-counter child for the secondary button.
    /// </summary>
    private Counter scaleTarget;
    private CounterEditorViewComponent.ScaleDir scaleDir = CounterEditorViewComponent.ScaleDir.Unset;

    /// <summary>
    /// Counter component of the selected room object, or null when nothing is selected.
    /// </summary>
    Counter CurrentCounter {
        get {
            if (Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject != null) {
                return Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject.GetComponent<Counter>();
            }
            return null;
        }
    }

    #region Gesture Handling

    /// <summary>
    /// The toolbar and icon tracker are set up before the default counter is selected and before
    /// any input handler is attached.
    /// </summary>
    protected override void OnEnable() {
        base.OnEnable();
        CounterToolbar.Setup();

        FloatingIconsTracker.Initialise();

        // The boolean result is ignored. If there is no default counter, the current selection is
        // left unchanged.
        RequestDefaultEditableCounter();

        LiftGestureButton.OnButtonDown += LiftButtonDown;
        PrimaryScaleGestureButton.OnButtonDown += HandlePrimaryScale;
        SecondaryScaleGestureButton.OnButtonDown += HandleSecondaryScale;

        RegisterListeners();
    }

    protected override void OnDisable() {
        base.OnDisable();

        LiftGestureButton.OnButtonDown -= LiftButtonDown;
        PrimaryScaleGestureButton.OnButtonDown -= HandlePrimaryScale;
        SecondaryScaleGestureButton.OnButtonDown -= HandleSecondaryScale;

        // Clears any gesture that was in progress, so the panel handlers do not keep skipping
        // input after the view is enabled again.
        currentGestureType = RoomObjectEditorViewComponent.GestureType.NONE;

        UnRegisterListeners();

        CounterToolbar.Teardown();
    }

    /// <summary>
    /// True clears the current selection; false does nothing.
    /// </summary>
    public void AddCounterModeButton(bool value) {
        if (value) {
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject = null;
        }
    }

    protected override void WillAppear(bool immediate) {
        AttemptShowIntroDialog(null);

		// The preset is built once. It is applied now if the shared room exists, otherwise from
		// the GetSharedRoom callback.
		RoomVisibilityController visibilitySettings = new RoomVisibilityController (new WallVisibiltyFlags(false, false, true, false, false), RoomVisibilityController.ObjectVisibility.Opaque, RoomVisibilityController.ObjectVisibility.Transparent);
        // Don't pass 'null' on to the SharedRoomInstance's VisibilitySettings or it will try to do stuff.  Need to pass an actual RoomVisibilityController with some flags set otherwise stuffs can happen.
		if (Singleton<ProjectEditor>.Instance.SharedRoomInstance != null) {
			Singleton<ProjectEditor>.Instance.SharedRoomInstance.VisibilitySettings = visibilitySettings;
		} else {
			// The callback reads SharedRoomInstance rather than its room argument, so that
			// instance must be assigned before the callback runs.
			Singleton<ProjectEditor>.Instance.GetSharedRoom (delegate(RoomManager room) {
				Singleton<ProjectEditor>.Instance.SharedRoomInstance.VisibilitySettings = visibilitySettings;
			});
		}
    }

    /// <summary>
    /// Stops the panel handlers from being attached twice. It becomes true only when PinchPanel is
    /// assigned.
    /// </summary>
    protected bool registered = false;

    void RegisterListeners() {
        // TapPanel is subscribed under the PinchPanel check alone, so the two panels are expected
        // to be assigned together.
        if (!registered && PinchPanel != null) {
            PinchPanel.gameObject.SetActive(true);
            PinchPanel.TransformStarted += PinchPanel_TransformStarted;
            PinchPanel.Transformed += PinchPanel_Transformed;
            PinchPanel.TransformCompleted += PinchPanel_TransformCompleted;
            TapPanel.Tapped += TapPanel_Tapped;
            registered = true;
        }
    }

    /// <summary>
    /// The icon tracker is deinitialised only if listeners were registered. The flag is cleared
    /// only when PinchPanel is present.
    /// </summary>
    void UnRegisterListeners() {
        if (registered) {
            FloatingIconsTracker.Deinitialise();
            if (PinchPanel != null) {
                PinchPanel.TransformStarted -= PinchPanel_TransformStarted;
                PinchPanel.Transformed -= PinchPanel_Transformed;
                PinchPanel.TransformCompleted -= PinchPanel_TransformCompleted;
                TapPanel.Tapped -= TapPanel_Tapped;
                PinchPanel.gameObject.SetActive(false);
                registered = false;
            }
        }
    }

    #region Scale Buttons

    void HandlePrimaryScale(UnityEngine.EventSystems.PointerEventData eventData) {
        scaleTarget = CurrentCounter;

        HandleScaleStart(eventData);
    }

    /// <summary>
    /// Targets the extendable sub-counter under the selected counter. If there is none, the press
    /// is ignored and no touch handlers are attached.
    /// </summary>
    void HandleSecondaryScale(UnityEngine.EventSystems.PointerEventData eventData) {
        scaleTarget = CurrentCounter.GetComponentInChildren<SubCounterExtendable>();

        if (scaleTarget == null) {
            Debug.LogWarning("HandleSecondaryScale called, but there is no secondary compoennt!");
            return;
        }

        HandleScaleStart(eventData);
    }

    /// <summary>
    /// Stores the press position as the drag origin and resets the axis. It hooks the global
    /// TouchManager events so the drag is tracked even after the finger leaves the button. Setting
    /// the gesture type makes the pinch handlers stand aside until the touch ends.
    /// </summary>
    void HandleScaleStart(UnityEngine.EventSystems.PointerEventData eventData) {
        GestureButtonTouchPosition = eventData.position;
        scaleDir = ScaleDir.Unset;

        TouchManager.Instance.TouchesMoved += ScaleButtonTouchMoved;
        TouchManager.Instance.TouchesEnded += ScaleButtonTouchEnded;

        scaleTarget.InitiateCounterScaleRequest();
        currentGestureType = RoomObjectEditorViewComponent.GestureType.ONEFINGERSCALEVIABUTTON;
        CallTouchStart ();
    }

    /// <summary>
    /// The change is computed from the total movement since the press, not from the last move
    /// event. Only the first active touch is read.
    /// </summary>
    void ScaleButtonTouchMoved(object sender, System.EventArgs e) {
        Vector2 activeTouchPosition = TouchManager.Instance.ActiveTouches[0].Position;
        Vector2 totalMoveNormalized = (activeTouchPosition - GestureButtonTouchPosition);

        if (scaleDir == ScaleDir.Unset) {
            if (Mathf.Abs(totalMoveNormalized.x) < MIN_DIST_TO_COUNT_SCALE_START && Mathf.Abs(totalMoveNormalized.y) < MIN_DIST_TO_COUNT_SCALE_START) {
                // Haven't passed minimum dist, so re-loop
                return;
            } else {
                // A tie goes to vertical. For example, a move of (15, 15) chooses Vertical.
                if (Mathf.Abs(totalMoveNormalized.x) > Mathf.Abs(totalMoveNormalized.y)) {
                    scaleDir = ScaleDir.Horizontal;
                } else {
                    scaleDir = ScaleDir.Vertical;
                }
            }
        }

        Vector3 calcedScaleChange = Vector3.zero;
        if (scaleDir == ScaleDir.Horizontal) {
            float halfWidth = Screen.width / 2f;
            // Example with a 1920-pixel-wide screen (halfWidth 960): a drag of +490 gives adjMove
            // 480, so 480/960 = 0.5 and the change is 100. A drag of −490 gives −100. Horizontal
            // movement changes x and vertical movement changes z.
            float adjMove = totalMoveNormalized.x < 0 ? (totalMoveNormalized.x + MIN_DIST_TO_COUNT_SCALE_START) : (totalMoveNormalized.x - MIN_DIST_TO_COUNT_SCALE_START);
            calcedScaleChange.x = Mathf.Min(1.0f, adjMove / (halfWidth)) * MAX_SCALE_CHANGE_CM_PER_GESTURE;
        } else if (scaleDir == ScaleDir.Vertical) {
            float halfHeight = Screen.height / 2f;
            float adjMove = totalMoveNormalized.y < 0 ? (totalMoveNormalized.y + MIN_DIST_TO_COUNT_SCALE_START) : (totalMoveNormalized.y - MIN_DIST_TO_COUNT_SCALE_START);
            calcedScaleChange.z = Mathf.Min(1.0f, adjMove / (halfHeight)) * MAX_SCALE_CHANGE_CM_PER_GESTURE;
        }

        if (scaleTarget == null) {
            return;
        }

        Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.ScaleCounterByAmount(calcedScaleChange, scaleTarget);
    }

    /// <summary>
    /// Removes both touch handlers and ends the gesture, so each drag adds exactly one undo entry
    /// and one analytics event.
    /// </summary>
    void ScaleButtonTouchEnded(object sender, System.EventArgs e) {
        TouchManager.Instance.TouchesMoved -= ScaleButtonTouchMoved;
        TouchManager.Instance.TouchesEnded -= ScaleButtonTouchEnded;

        currentGestureType = RoomObjectEditorViewComponent.GestureType.NONE;
        CallTouchEnd ();

        Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.PushUndoableCommand();
        AnalyticsEngine.ControlTouchedEvent("Scale Counter Button", null);
    }

    #endregion

    #region Lift Buttons
    /// <summary>
    /// Same pattern as scaling: the press position becomes the origin and the global move and end
    /// events are hooked until release.
    /// </summary>
    public void LiftButtonDown(UnityEngine.EventSystems.PointerEventData eventData) {
        GestureButtonTouchPosition = eventData.position;

        TouchManager.Instance.TouchesMoved += LiftButtonTouchMoved;
        TouchManager.Instance.TouchesEnded += LiftButtonTouchEnded;

        currentGestureType = RoomObjectEditorViewComponent.GestureType.ONEFINGERLIFTVIABUTTON;
        CallTouchStart ();
    }

    void LiftButtonTouchMoved(object sender, System.EventArgs e) {
        Vector2 activeTouchPosition = TouchManager.Instance.ActiveTouches[0].Position;
        // Lifting uses per-event vertical deltas, because the origin moves to the latest position
        // after each event. For example, moving from y=100 to 130 and then to 125 lifts by 30 and
        // then by −5.
        float totalMove = (float)(activeTouchPosition.y - GestureButtonTouchPosition.y);

        if (Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject != null) {
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.LiftRoomObject(Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject, totalMove);
        }

        GestureButtonTouchPosition = activeTouchPosition;
    }

    void LiftButtonTouchEnded(object sender, System.EventArgs e) {
        TouchManager.Instance.TouchesMoved -= LiftButtonTouchMoved;
        TouchManager.Instance.TouchesEnded -= LiftButtonTouchEnded;

        currentGestureType = RoomObjectEditorViewComponent.GestureType.NONE;
        CallTouchEnd ();

        Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.PushUndoableCommand();
        AnalyticsEngine.ControlTouchedEvent("Lift Counter Button", null);
    }
    #endregion

    /// <summary>
    /// A tap that hits no counter clears the selection only while idle or moving. A tap on a
    /// different counter selects it, and a tap on the selected counter does nothing. Because
    /// returnLShapeParent is false, tapping an extendable sub-counter selects that piece itself.
    /// </summary>
    void TapPanel_Tapped(object sender, System.EventArgs e)
    {
        bool returnLShapeParent = false;
        GameObject gameObjectHit = GetCounterGameObjectHit(TapPanel.ScreenPosition, returnLShapeParent);

        if (gameObjectHit == null)
        {
            if (currentGestureType == RoomObjectEditorViewComponent.GestureType.NONE || currentGestureType == RoomObjectEditorViewComponent.GestureType.ONEFINGERMOVE)
            {
                Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject = null;
                currentGestureType = RoomObjectEditorViewComponent.GestureType.NONE;
            }

            return;
        }

        if (Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject == null || gameObjectHit != Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject.gameObject)
        {
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject = gameObjectHit.GetComponent<Counter>();
            currentGestureType = GestureType.NONE;
        }
    }

    /// <summary>
    /// Returns whether a default counter was found. If one was, it becomes selected and the gesture
    /// state is reset to idle.
    /// </summary>
    bool RequestDefaultEditableCounter() {
        Counter defaultCounter = Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.RequestDefaultEditableRoomObjectOfCategory(ProductCategory.Category.Counter) as Counter;
        if (defaultCounter != null) {
            currentGestureType = RoomObjectEditorViewComponent.GestureType.NONE;
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject = defaultCounter;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Button gestures take priority, so a pinch transform that starts during one is ignored.
    /// </summary>
    void PinchPanel_TransformStarted(object sender, System.EventArgs e)
    {
        if (currentGestureType == RoomObjectEditorViewComponent.GestureType.ONEFINGERROTATEVIABUTTON
            || currentGestureType == RoomObjectEditorViewComponent.GestureType.ONEFINGERLIFTVIABUTTON
            || currentGestureType == RoomObjectEditorViewComponent.GestureType.ONEFINGERSCALEVIABUTTON)
        {
            return;
        }

        // Only a single touch starts a move. The selection is replaced by whatever counter lies
        // under the tap position, including null, so a drag on empty space clears the selection.
        // Passing true means dragging any part of an L-shaped counter moves its parent.
        if (TouchManager.Instance.NumberOfTouches == 1)
        {
            bool returnLShapeParent = true;
            GameObject gameObjectHit = GetCounterGameObjectHit(TapPanel.ScreenPosition, returnLShapeParent);

            RoomObject roomObjectHit = null;
            if (gameObjectHit != null)
            {
                roomObjectHit = gameObjectHit.GetComponent<Counter>();
            }

            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject = roomObjectHit;

            if (Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject != null)
            {
                currentGestureType = RoomObjectEditorViewComponent.GestureType.ONEFINGERMOVE;
                Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject.HandleMoveStart(Vector3.zero, null);
                CallTouchStart ();
            }
        }
    }

    /// <summary>
    /// If move mode was not entered when the transform started, the first single-touch update that
    /// has a selection enters it here and calls CallTouchStart.
    /// </summary>
    void PinchPanel_Transformed(object sender, System.EventArgs e)
    {
        if (currentGestureType == RoomObjectEditorViewComponent.GestureType.ONEFINGERROTATEVIABUTTON
            || currentGestureType == RoomObjectEditorViewComponent.GestureType.ONEFINGERLIFTVIABUTTON
            || currentGestureType == RoomObjectEditorViewComponent.GestureType.ONEFINGERSCALEVIABUTTON)
        {
            return;
        }

        if (Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject != null
            && TouchManager.Instance.NumberOfTouches == 1)
        {
            if (currentGestureType != RoomObjectEditorViewComponent.GestureType.ONEFINGERMOVE)
            {
                CallTouchStart ();
                currentGestureType = RoomObjectEditorViewComponent.GestureType.ONEFINGERMOVE;

            }
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.HandleRoomObjectMoveRequest(Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject);
        }
    }

    /// <summary>
    /// The move is finished and an undo entry is pushed only if a one-finger move was in progress.
    /// CallTouchEnd runs on every completion, whatever the gesture type.
    /// </summary>
    void PinchPanel_TransformCompleted(object sender, System.EventArgs e)
    {
        if (Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject != null
            && currentGestureType == RoomObjectEditorViewComponent.GestureType.ONEFINGERMOVE)
        {
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject.HandleMoveComplete();
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.PushUndoableCommand();
        }

        if (currentGestureType == RoomObjectEditorViewComponent.GestureType.ONEFINGERMOVE)
        {
            currentGestureType = RoomObjectEditorViewComponent.GestureType.NONE;
        }

        CallTouchEnd ();
    }
    #endregion

    /// <summary>
    /// First looks for a hit with the "Counter" argument, then with "CounterBase". A base hit
    /// returns the base's parent, or its grandparent when the parent has a SubCounter. For a direct
    /// hit, SubCounterExtendable is checked first: it returns the object itself, or its parent when
    /// returnLShapeParent is true. A SubCounter or WaterFallCounter hit returns its parent, and any
    /// other hit is returned unchanged.
    /// </summary>
    public GameObject GetCounterGameObjectHit(Vector2 screenPosition, bool returnLShapeParent = false)
    {
        GameObject gameObjectHit = GetGameObjectHit(screenPosition, "Counter");
        if (gameObjectHit == null)
        {
            GameObject gameObjectHitBase = GetGameObjectHit(screenPosition, "CounterBase");
            if (gameObjectHitBase != null)
            {
                gameObjectHit = gameObjectHitBase.transform.parent.gameObject;

                SubCounter isSub = gameObjectHit.GetComponent<SubCounter>();
                if (isSub != null)
                {
                    gameObjectHit = gameObjectHitBase.transform.parent.parent.gameObject;
                }
            }
        }
        else
        {
            SubCounterExtendable subCounterParent = gameObjectHit.GetComponent<SubCounterExtendable>();
            if (subCounterParent != null)
            {
                if (returnLShapeParent)
                {
                    gameObjectHit = subCounterParent.transform.parent.gameObject;
                }
                return gameObjectHit;
            }

            SubCounter subCounterChild = gameObjectHit.GetComponent<SubCounter>();
            if (subCounterChild != null)
            {
                gameObjectHit = subCounterChild.transform.parent.gameObject;
                return gameObjectHit;
            }

            WaterFallCounter waterfallCounter = gameObjectHit.GetComponent<WaterFallCounter>();
            if (waterfallCounter != null)
            {
                gameObjectHit = waterfallCounter.transform.parent.gameObject;
                return gameObjectHit;
            }
        }
        return gameObjectHit;
    }
}
