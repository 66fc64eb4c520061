using System;
using System.Linq;
using IO.Swagger.Model;
using TouchScript;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RoomObjectEditorViewComponent : ViewComponent
{
    /// <summary>
    /// Point these to the appropriate UI elements so we can shut them down for the single finger manipulator.
    /// </summary>
    public GameObject[] HideableUIControls;
    /// <summary>
    /// Similarly point these to the appropriate UI elements so we can enable or disable them when we want.
    /// </summary>
    public Button[] SelectedRoomObjectControlButtons;
    /// <summary>
    /// These events are static, so they are shared by every instance of this view.
    /// </summary>
    public static UnityEvent OnRoomObjectChangeStart = new UnityEvent();
    public static UnityEvent OnRoomObjectChangeEnd = new UnityEvent();


    public ScreenTransformGesture PinchPanel;
    public TapGesture TapPanel;

    /// <summary>
    /// Events that will be triggered whenever a touch on the selected room object starts or ends so that some code can react to these events.
    /// </summary>
    public delegate void TouchEnded();
    public static TouchEnded OnTouchEnded;
    public delegate void TouchStarted();
    public static TouchStarted OnTouchStart;

    public GestureButton RotateGestureButton;

    /// <summary>
    /// What type of gesture was the user previously performing?  We use this when a gesture ends to ensure we perform the correct action.
    /// </summary>
    protected GestureType currentGestureType;
    protected Vector2 GestureButtonTouchPosition = Vector2.zero;
    protected enum GestureType { NONE, ONEFINGERMOVE, ONEFINGERROTATEVIABUTTON, ONEFINGERLIFTVIABUTTON, ONEFINGERSCALEVIABUTTON };

    public void DeleteRoomObjectButton()
    {
        Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.DeleteRoomObject();
        // The undo command is pushed after the delete, so it records the state without the object.
        Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.PushUndoableCommand();
        AnalyticsEngine.ControlTouchedEvent("Delete Room Object Button");
    }

    protected virtual void OnEnable()
    {
        // The selection is cleared before the handlers subscribe, and the handler is then called
        // directly so the control buttons match the selection from the start.
        Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject = null;
        ProjectEditor.OnSelectedRoomObjectChanged += HandleProductChangeRequest;
        RoomObjectManager.OnRoomObjectSelected += HandleRoomObjectSelected;
        HandleRoomObjectSelected(Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject);

        RotateGestureButton.OnButtonDown += RotateButtonDown;
    }

    protected virtual void OnDisable()
    {
        ProjectEditor.OnSelectedRoomObjectChanged -= HandleProductChangeRequest;
        RoomObjectManager.OnRoomObjectSelected -= HandleRoomObjectSelected;

        //check to ensure we are not quitting the application
        if (Singleton<ProjectEditor>.Instance != null)
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject = null;

        RotateGestureButton.OnButtonDown -= RotateButtonDown;
    }

    #region UI Interaction Methods
    /// <summary>
    /// Shows or hides the UI elements that we want to prevent overlap with the manipulation gesture.
    /// </summary>
    /// <param name="shouldBeVisible">If set to <c>true</c> should be visible.</param>
    protected void SetUIElementsVisibility(bool shouldBeVisible)
    {
        // While help is on, the controls stay as they are and neither change event fires, so start
        // and end calls stay balanced.
        if (Singleton<ProjectEditor>.Instance.Settings.DefaultHelpSettings.IsHelpOn) return;

        foreach (GameObject uiObject in HideableUIControls)
        {
            uiObject.SetActive(shouldBeVisible);
        }

        if (!shouldBeVisible)
        {
            OnRoomObjectChangeStart.Invoke();
        }
        else
        {
            OnRoomObjectChangeEnd.Invoke();
        }
    }

    #endregion


    #region Room Object Methods

    /// <summary>
    /// Gets the GameObject 3D representation hit by a raycast based on the current camera.
    /// </summary>
    /// <returns>The 3D RoomObjectGameObject hit.</returns>
    /// <param name="screenPoint">Up coords in Screen space.</param>
    protected GameObject GetGameObjectHit(Vector2 screenPoint, string layerMaskName)
    {
        Ray objRay = Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.RoomObjectsCamera.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, float.MaxValue));
        RaycastHit[] RaycastHits = Physics.RaycastAll(objRay, float.MaxValue, 1 << LayerMask.NameToLayer(layerMaskName));

        RaycastHit hitPoint = new RaycastHit();

        if (RaycastHits.Length > 0)
        {
            float currentDist = float.MaxValue;
            GameObject goodRaycast = null;

            // The hit with the smallest distance wins, whatever order RaycastAll returns.
            for (int x = 0; x < RaycastHits.Length; x++)
            {
                if (RaycastHits[x].distance < currentDist)
                {
                    currentDist = RaycastHits[x].distance;
                    hitPoint = RaycastHits[x];
                    goodRaycast = hitPoint.transform.gameObject;
                }
            }

            // use the object with the closest "hit"
            if (goodRaycast != null)
            {
                return goodRaycast;
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the RoomObject script from the 3D representation of a room object that was hit via a raycast based on the current camera.
    /// </summary>
    /// <returns>The object hit.</returns>
    /// <param name="screenPosition">Up.</param>
    protected RoomObject GetRoomObjectHit(Vector2 screenPosition, string layerMaskName)
    {
        GameObject objectGameObject = GetGameObjectHit(screenPosition, layerMaskName);
        if (objectGameObject != null)
        {
            return objectGameObject.GetComponent<RoomObject>();
        }
        return null;
    }

    private void HandleProductChangeRequest(RoomObjectSelection roomObjectSelection)
    {
        RoomObject currentlySelectedRoomObject = Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject;
        if (roomObjectSelection != null
            && currentlySelectedRoomObject != null
            && !currentlySelectedRoomObject.CurrentRoomObjectSelection.Equals(roomObjectSelection))
        {
            // The new object is added before the old one is deleted, because the old one is passed
            // to the manager along with the selection.
            RoomObject roomObjectInstance = Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.AddRoomObjectAndHighlight(roomObjectSelection, currentlySelectedRoomObject);

            // If the manager returned the current object, nothing was replaced, so there is
            // nothing to delete or record for undo.
            if (roomObjectInstance == currentlySelectedRoomObject) return;

            if (currentlySelectedRoomObject != null)
                Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.DeleteRoomObject(currentlySelectedRoomObject);

            // The undo command is pushed after both the add and the delete, so the swap is
            // recorded as one step.
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.PushUndoableCommand();

            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject = roomObjectInstance;
        }
    }

    /// <summary>
    /// Handler for when the selected room object has changed.  Note that this class is responsible for WHICH room object is selected.  It does not necessarily
    /// handle any other changes it's individual selection entails.
    /// </summary>
    /// <param name="roomObject">Room object.</param>
    protected virtual void HandleRoomObjectSelected(RoomObject roomObject)
    {
        ShowRoomObjectControls(roomObject != null);
    }

    private void ShowRoomObjectControls(bool value)
    {
        foreach (Button ControlButton in SelectedRoomObjectControlButtons)
        {
            // Null entries in the array are skipped.
            if (ControlButton != null)
                ControlButton.interactable = value;
        }
    }
    #endregion

    #region Actions

    protected void CallTouchStart()
    {
        SetUIElementsVisibility(false);

        // The delegate is null when nothing has subscribed.
        if (OnTouchStart != null)
        {
            OnTouchStart();
        }
    }

    protected void CallTouchEnd()
    {
        SetUIElementsVisibility(true);

        // The shared room may be absent, so this clearing is skipped when it is.
        if (Singleton<ProjectEditor>.Instance.SharedRoomInstance != null)
            Singleton<ProjectEditor>.Instance.SharedRoomInstance.ClearSnappableSurfaces();

        if (OnTouchEnded != null)
        {
            OnTouchEnded();
        }
    }
    #endregion

    #region Gestures

    #region One Finger - Rotate Via Button

    private void RotateButtonDown(PointerEventData eventData)
    {
        GestureButtonTouchPosition = eventData.position;
        TouchManager.Instance.TouchesMoved += RotateButtonTouchMoved;
        TouchManager.Instance.TouchesEnded += RotateButtonTouchEnded;
        currentGestureType = GestureType.ONEFINGERROTATEVIABUTTON;

        CallTouchStart();
    }

    private void RotateButtonTouchMoved(object sender, EventArgs e)
    {
        // Reads the first active touch and expects at least one to be active while a move event
        // fires.
        Vector2 NewPosition = TouchManager.Instance.ActiveTouches[0].Position;

        // Previous minus new, so dragging left gives a positive delta: from x 300 to x 280, DeltaX
        // is 20 and the object turns by that 20.
        float DeltaX = GestureButtonTouchPosition.x - NewPosition.x;

        Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.RotateRoomObject(Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.CurrentlySelectedRoomObject, DeltaX);

        // Store the new position so that each move event applies only the step since the last
        // event, not the total since the button went down.
        GestureButtonTouchPosition = NewPosition;

    }

    private void RotateButtonTouchEnded(object sender, EventArgs e)
    {
        // These handlers are added on every button down, so they must come off at the end of the
        // gesture, or the next rotation would run each handler twice.
        TouchManager.Instance.TouchesMoved -= RotateButtonTouchMoved;
        TouchManager.Instance.TouchesEnded -= RotateButtonTouchEnded;
        currentGestureType = GestureType.NONE;

        // The undo command is pushed once per gesture, after all the incremental rotations, so one
        // undo reverts the whole drag.
        Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.PushUndoableCommand();
        CallTouchEnd();

        AnalyticsEngine.ControlTouchedEvent("Rotate Room Object Button");
    }
    #endregion
    #endregion
}
