using UnityEngine;

/// <summary>
/// furniture icons track3 d object.
/// </summary>
public class FurnitureIconsTrack3DObject : MonoBehaviour
{
    private RoomObject currentlySelectedFurniture;

    /// <summary>
    /// The furniture camera.
    /// </summary>
    private Camera furnitureCamera;

    /// <summary>
    /// The rect transform for the main picker displaying brands and styles
    /// </summary>
    public RectTransform mainButtonTransform;

    public float minDistancePrimaryToSecondary = 100;

    private bool listenersRegistered;

    /// <summary>
    /// Gets or sets the currently selected Furniture.
    /// </summary>
    /// <value>The currently selected Furniture.</value>
    RoomObject CurrentlySelectedFurniture
    {
        get
        {
            return currentlySelectedFurniture;
        }
        set
        {
			currentlySelectedFurniture = value;
        }
    }

    /// <summary>
    /// Initialise the instance.
    /// </summary>
    /// <param name="furnitureCamera">Furniture camera.</param>
    public void Initialise(Camera furnitureCamera)
    {
        CurrentlySelectedFurniture = null;
        // The events are static, so this guard stops repeated Initialise calls from adding the
        // handlers twice.
        if (!listenersRegistered)
        {
            RoomObjectManager.OnRoomObjectSelected += FurnitureSelectedHandler;
            RoomObjectEditorViewComponent.OnTouchStart += OnTouchStart;
            RoomObjectEditorViewComponent.OnTouchEnded += OnTouchEnded;
            listenersRegistered = true;
        }
        // UpdatePosition does nothing until this camera is set.
        this.furnitureCamera = furnitureCamera;
        // Hidden until something is selected and a touch ends.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Deinitialise the instance.
    /// </summary>
    public void Deinitialise()
    {
        CurrentlySelectedFurniture = null;
        if (listenersRegistered)
        {
            RoomObjectManager.OnRoomObjectSelected -= FurnitureSelectedHandler;
            RoomObjectEditorViewComponent.OnTouchStart -= OnTouchStart;
            RoomObjectEditorViewComponent.OnTouchEnded -= OnTouchEnded;
            listenersRegistered = false;
        }
        gameObject.SetActive(false);
    }

    private void OnTouchStart()
    {
        // Hidden during the touch; OnTouchEnded shows it again only if furniture is selected.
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
        // True once the component is destroyed but a static event still calls in, through Unity's
        // overloaded equality.
        if (this == null)
            return;

        if (CurrentlySelectedFurniture != null)
        {
            // Positioned before activation so it does not show for a frame at its old place.
            UpdatePosition();
            gameObject.SetActive(true);
        }
        else
        {
           
			gameObject.SetActive(false);
        }
    }

    private void FurnitureSelectedHandler(RoomObject furniture)
    {
        CurrentlySelectedFurniture = furniture;
        UpdateControlVisibility();
    }

    /// <summary>
    /// Keeps the controls positioned over the selected furniture every frame.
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
        if (furnitureCamera == null || currentlySelectedFurniture == null)
            return;

        Vector3 furnitureCentre = CurrentlySelectedFurniture.GetCentroid();
        Vector3 furnitureScreenCentre = furnitureCamera.WorldToScreenPoint(furnitureCentre);
        // z is replaced by a fixed value so the 3D camera's depth does not carry over to the UI
        // transform.
        furnitureScreenCentre.z = 1f;
        mainButtonTransform.position = furnitureScreenCentre;
    }
}
