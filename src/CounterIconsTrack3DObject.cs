/*
 * Keeps a main button over the screen position of the selected counter and, when that counter has
 * a SubCounterExtendable child, a subsidiary button over that child. Initialise subscribes to the
 * selection and touch events once, and Deinitialise unsubscribes. A touch start hides the whole
 * control. A touch end or a new selection shows it again if a counter is selected. Update moves
 * the buttons every frame while the object is active.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counter icons track3 d object.
/// </summary>
public class CounterIconsTrack3DObject : MonoBehaviour
{
    private Counter currentlySelectedCounter;
    private Counter subTargetCounter;

    /// <summary>
    /// The rect transform of the subsidiary control. 
    /// </summary>
    public RectTransform subsidiaryButtonTransform;

    /// <summary>
    /// The rect transform for the main picker displaying brands and styles
    /// </summary>
    public RectTransform mainButtonTransform;

    public float minDistancePrimaryToSecondary = 100;

    private bool listenersRegistered;

    /// <summary>
    /// Gets or sets the currently selected counter.
    /// </summary>
    /// <value>The currently selected counter.</value>
    Counter CurrentlySelectedCounter
    {
        get
        {
            return currentlySelectedCounter;
        }
        // Each new selection re-resolves the sub-target, so a stale sub-counter never outlives its
        // parent selection.
        set
        {
            currentlySelectedCounter = value;
            subTargetCounter = null;
            if (currentlySelectedCounter != null)
            {
                // The SubCounterExtendable found here is stored as subTargetCounter. The
                // subsidiary button is shown only when one exists.
                SubCounterExtendable subcounterControl = currentlySelectedCounter.GetComponentInChildren<SubCounterExtendable>();
                if (subcounterControl == null)
                {
                    subsidiaryButtonTransform.gameObject.SetActive(false);
                    subTargetCounter = null;
                }
                else
                {
                    subsidiaryButtonTransform.gameObject.SetActive(true);
                    subTargetCounter = subcounterControl;
                }
            }
            else
            {
                subsidiaryButtonTransform.gameObject.SetActive(false);
                subTargetCounter = null;
            }
        }
    }

    /// <summary>
    /// Initialise the instance.
    /// </summary>
    public void Initialise()
    {
        CurrentlySelectedCounter = null;
        // The flag stops repeated Initialise calls from adding the same handlers again, which
        // would make each event fire them several times.
        if (!listenersRegistered)
        {
            RoomObjectManager.OnRoomObjectSelected += CounterSelectedHandler;
            RoomObjectEditorViewComponent.OnTouchStart += OnTouchStart;
            RoomObjectEditorViewComponent.OnTouchEnded += OnTouchEnded;
            listenersRegistered = true;
        }
			
        // Starts hidden until a counter is selected and a touch ends.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Deinitialise the instance.
    /// </summary>
    public void Deinitialise()
    {
        CurrentlySelectedCounter = null;
        if (listenersRegistered)
        {
            RoomObjectManager.OnRoomObjectSelected -= CounterSelectedHandler;
            RoomObjectEditorViewComponent.OnTouchStart -= OnTouchStart;
            RoomObjectEditorViewComponent.OnTouchEnded -= OnTouchEnded;
            listenersRegistered = false;
        }
        gameObject.SetActive(false);
    }

    private void OnTouchStart()
    {
        gameObject.SetActive(false);
    }

    private void OnTouchEnded()
    {
        UpdateControlVisibility();
    }

    /// <summary>
    /// Updates the control visibility.
    /// </summary>
    void UpdateControlVisibility()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, and the
        // static events can still call in after destruction.
        if (this == null)
            return;

        if (CurrentlySelectedCounter != null)
        {
            // Positions the buttons before activating, so they do not show for a frame at their
            // old place.
            UpdatePosition();
            gameObject.SetActive(true);
        }
        else
        {
           
			gameObject.SetActive(false);
        }
    }

    private void CounterSelectedHandler(RoomObject roomObject)
    {
        // A selection that is not a Counter casts to null, which hides the controls.
        CurrentlySelectedCounter = roomObject as Counter;
        UpdateControlVisibility();
    }

    /// <summary>
    /// Keeps the controls positioned over the selected counter every frame.
    /// </summary>
    void Update()
    {
        UpdatePosition();

    }

    /// <summary>
    /// Updates the position of the controls.
    /// </summary>
    void UpdatePosition()
    {
        // The camera is looked up on each call rather than cached.
        Camera furnitureCamera = ProjectEditor.Instance.CurrentRoomObjectManager.RoomObjectsCamera;
        if (furnitureCamera == null || currentlySelectedCounter == null)
            return;

        Vector3 furnitureCentre = CurrentlySelectedCounter.GetCentroid();
        Vector3 furnitureScreenCentre = furnitureCamera.WorldToScreenPoint(furnitureCentre);
        // Fixed z keeps the buttons at a constant depth in front of the UI.
        furnitureScreenCentre.z = 1f;
        mainButtonTransform.position = furnitureScreenCentre;

        if (subTargetCounter != null)
        {
            Vector3 furnitureCentreB = subTargetCounter.GetCentroid();
            Vector3 furnitureScreenCentreB = furnitureCamera.WorldToScreenPoint(furnitureCentreB);
            furnitureScreenCentreB.z = 1f;

            float buttonSeparation = furnitureScreenCentreB.x - furnitureScreenCentre.x;
            // Forces a minimum horizontal gap while keeping its sign. With min 100 and separation
            // -40, the result is 2.5 × -40 = -100.
            if (Mathf.Abs(buttonSeparation) < minDistancePrimaryToSecondary)
            {
                buttonSeparation = Mathf.Abs(minDistancePrimaryToSecondary / buttonSeparation) * buttonSeparation;
                furnitureScreenCentreB.x = furnitureScreenCentre.x + buttonSeparation;
            }
            subsidiaryButtonTransform.position = furnitureScreenCentreB;
        }
    }
}
