using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IO.Swagger.Model;
using System.Linq;

/// <summary>
/// Base class for handling underlying Room Model, and Room View
/// Responds to hit detection for surfaces then acts to move them
/// </summary>
public class RoomManager : MonoBehaviour, IMovementConstraintDelegate
{
    public static RuntimeDimensionsChanged OnRulerChanged;

    #region Custom Member Variables
    /// <summary>
    /// Sizer Object used to show new scaling coefficient
    /// </summary>
    public UserMovableObject SizerObject;

    /// <summary>
    /// How far away from the camera to position initial sizer thingy
    /// </summary>
    public float DistanceToStartKnownObjectInCm = 160f;

    /// <summary>
    /// Default width of the room in meters
    /// </summary>
    public float DefaultWidth = 1f;
    /// <summary>
    /// Default depth of the room in meters
    /// </summary>
    public float DefaultDepth = 1f;
    /// <summary>
    /// Default height of the room in meters
    /// </summary>
    public float DefaultHeight = 1f;

    private const float UNITSIZE = 1;


    /// <summary>
    /// The total width of the room
    /// </summary>
    private float width = 1f;
    /// <summary>
    /// The total depth of the room
    /// </summary>
    private float depth = 1f;
    /// <summary>
    /// the total height of the room
    /// </summary>
    private float height = 1f;

    /// <summary>
    /// Make sure camera is never too close to a surface, so it can't see behind it
    /// </summary>
    public float MinCameraDistanceFromSurface = 50;

    /// <summary>
    /// the distance between centers of squares on the grid
    /// </summary>
    private float cmPerSceneUnit = 1;
    /// <summary>
    /// A static unit of measurement
    /// </summary>
    private float cmPerSceneMetre = 100;

    /// <summary>
    /// the lower camera.dot(back wall) must be to evaluate as a valid camera transform
    /// </summary>
    public float MaxBackCameraDotProduct = -.1f;
    /// <summary>
    /// the lower camera.dot(up) of the ceiling or floor must be to evaluate as a valid camera transform
    /// </summary>
    public float MaxFloorCeilingCameraDotProduct = .9f;
    /// <summary>
    /// the lower abs(camera.dot(floor.right)) must be to evaluate as a valid camera transform
    /// </summary>
    public float AbsMaxFloorRollDotProduct = .25f;

    public enum ControlType
    {
        MoveGeometryControl,
        RotateRoomControl,
        ModifyDimensionsControl
    }

    #region Unity-set Properties
    /// <summary>
    /// Max amount of pixels we can drag a control in one direction in a single frame
    /// </summary>
    private const float MAX_SCREEN_DELTA_MOVE_ALLOWED = 30;

    /// <summary>
    /// In case our root object isn't at 0,0,0, offset the camera so it still faces origin
    /// Magnitude will affect CmPerSceneUnit to offset back to same visible state
    /// </summary>
    public Vector3 CameraOffset;
    /// <summary>
    /// Object able to change between parameters of edge type and dimension of these lines
    /// </summary>    
    public RoomEdgeRenderer EdgeRenderer;

    public RoomRulerRenderer RulerRenderer;
    #endregion Unity-set Properties

    #region Top Level Object
    /// <summary>
    /// Reference to the top level object containing all of the room's surfaces.  Used for rotation/scaling in the UI to work
    /// </summary>
    public GameObject AllSurfaces;

    /// <summary>
    /// A snapshot of the default room (created on Awake), used when we call ResetRoom
    /// </summary>
    private GameObject defaultAllSurfacesSnapshot;

    /// <summary>
    /// A snapshot of the room right before entering, used to reset to it when we exit the editor without saving
    /// Call TakeSurfaceSnapshot to update this when entering the editor
    /// </summary>
    private GameObject allSurfacesSnapshot;

    /// <summary>
    /// The position of the room camera before we entered the editor, used for resetting the room when leaving editor without saving
    /// </summary>
    private TransformItem cameraTransformSnapshot;
    #endregion Top Level Object

    #region Froggerish Dirty Data Bits

    /// <summary>
    /// Set to true if anything changes size/mesh of the room
    /// </summary>
    private bool roomGeometryDirty = false;
    /// <summary>
    /// Dirty because size was scaled in some straightforward way (default width, height, or depth multiple)
    /// </summary>
    private bool roomDimensionsDirty = false;
    #endregion FDD
    #endregion Custom Member Variables

    #region Readonly Properties
    /// <summary>
    /// Minimum grid size is 25cm
    /// </summary>
    public const float MIN_DIMS_COEFFICIENT = .25F;
    /// <summary>
    /// Max grid size is 2.5m
    /// </summary>
    public const float MAX_DIMS_COEFFICIENT = 2.5F;

    /// <summary>
    /// Provides access to the reflection probe that can capture the current state of the room.
    /// </summary>
    public ReflectionProbeHelper ReflectionProbeHelper;

    /// <summary>
    /// Centralized access to room grid view, to allow this node to respond to events sent to it.
    /// </summary>
    private RoomGridView gridView = null;
    private RoomGridView RoomGrid {
        get {
            if (gridView == null) {
                gridView = gameObject.GetComponent<RoomGridView>();
            }
            return gridView;
        }
    }

    private RoomVisibilityController visibilitySettings = null;
    /// <summary>
    /// Accessor for when we change which view of the room we're in (edit, photo capture, etc)
    /// </summary>
    public RoomVisibilityController VisibilitySettings {
        get {
            return visibilitySettings;
        }
        set {
            // A null value is stored without applying any settings.
            visibilitySettings = value;
            if (visibilitySettings != null) {
                visibilitySettings.Apply(this);
            }
        }
    }

    #region Child Groupings
    /// <summary>
    /// The child object containing all of the surfaces.  Serves as a host/parent group of surfaces, useful while debugging
    /// </summary>
    protected Transform surfacesParent;
    /// <summary>
    /// The child object containing all objects that should be hid in the "camera search rendering"
    /// </summary>
    protected Transform furnitureParent;
    /// <summary>
    /// The child object containing all objects that should be hid in the "camera search rendering"
    /// </summary>
    protected Transform countersParent;

    public Transform SurfacesParent { 
        get {
            if (surfacesParent == null) {
                // The true argument includes inactive children. The first match is cached until
                // ResetAllSurfaces clears it.
                SurfaceParent surfaceParent = AllSurfaces.GetComponentInChildren<SurfaceParent>(true);
                if (surfaceParent != null) {
                    surfacesParent = surfaceParent.transform;
                }
            }
            return surfacesParent;
        }
    }
    public Transform FurnitureParent { 
        get {
            if (furnitureParent == null) {
                FurnitureParent parent = AllSurfaces.GetComponentInChildren<FurnitureParent>(true);
                if (parent != null) {
                    furnitureParent = parent.transform;
                }
            }
            return furnitureParent;
        }
    }
    public Transform CountersParent { 
        get {
            if (countersParent == null) {
                CounterParent counterParent = AllSurfaces.GetComponentInChildren<CounterParent>(true);
                if (counterParent != null) {
                    countersParent = counterParent.transform;
                }
            }
            return countersParent;
        }
    }
    #endregion Child Groupings

    private List<SurfaceManager.SurfaceType> typesToIgnoreForSelect;
    private List<SurfaceManager.SurfaceType> TypesToIgnoreForSelect {
        get {
            if (typesToIgnoreForSelect == null) {
                typesToIgnoreForSelect = new List<SurfaceManager.SurfaceType>();
                typesToIgnoreForSelect.Add(SurfaceManager.SurfaceType.FRONTWALL);
            }
            return typesToIgnoreForSelect;
        }
    }

    /// <summary>
    /// Maintain a set of surface objects for easy individual access, beyond what the RoomGrid exposes normally
    /// </summary>
    private Dictionary<SurfaceManager.SurfaceType, SurfaceManager> surfaces = null;
    public Dictionary<SurfaceManager.SurfaceType, SurfaceManager> Surfaces
    {
        get
        {
            if (surfaces == null)
            {
                surfaces = new Dictionary<SurfaceManager.SurfaceType, SurfaceManager>();
                SurfaceManager[] childSurfaces = SurfacesParent.gameObject.GetComponentsInChildren<SurfaceManager>();
                foreach (SurfaceManager s in childSurfaces)
                {
                    if (s.surfaceType != SurfaceManager.SurfaceType.FRONTWALL) {
                        // Each cached surface gets this manager as its Validator; OnDestroy clears
                        // it again.
                        s.Validator = this;
                        surfaces.Add(s.surfaceType, s);
                    }
                }
            }
            return surfaces;
        }

    }
    private SurfaceManager frontWallSurface = null;
    public SurfaceManager FrontWallSurface {
        get {
            // The front wall is cached separately because Surfaces excludes it. If no child has
            // that type, the field stays null and every access rescans.
            if (frontWallSurface == null) {
                SurfaceManager[] childSurfaces = SurfacesParent.gameObject.GetComponentsInChildren<SurfaceManager>();
                for (int i = 0; i < childSurfaces.Length; i++) {
                    if (childSurfaces[i].surfaceType == SurfaceManager.SurfaceType.FRONTWALL) {
                        frontWallSurface = childSurfaces[i];
                        break;
                    }
                }
            }
            return frontWallSurface;
        }
    }

    /// <summary>
    /// Set of Raycast-able edge meshes, used to perform hit detection to move a surface
    /// between two edges.
    /// </summary>
    protected List<RoomEdgeSegment> edges = null;
    protected List<RoomEdgeSegment> Edges {
        get {
            if (edges == null) {
                edges = new List<RoomEdgeSegment>();
            }
            return edges;
        }
    }
    #endregion Readonly Properties

    /// <summary>
    /// Register event handlers
    /// </summary>
    private void Awake()
    {
        // These are static events, so every subscription here must be removed in OnDestroy, or the
        // events keep calling a destroyed manager.
        RoomEditorViewComponent.OnRoomControlChangeRequest += HandleControlChangeRequest;
        RoomEditorViewComponent.OnSurfaceMoveRequest += HandleSurfaceMoveRequest;
        RoomEditorViewComponent.OnSurfaceMoveCompleted += HandleSurfaceMoveCompleted;
        RoomEditorViewComponent.OnDimensionsChangeRequest += HandleDimensionsChangeRequest;
        RoomEditorViewComponent.OnRequestSelectSurface += HandleSelectSurfaceFromScreenPoint;
        RoomEditorViewComponent.OnRoomCameraOrientationChangeRequest += HandleRoomCameraOrientationChangeRequest;
        UndoManager.OnUndoStacksChanged += HandleUndoStacksChanged;
        // This runs last in Awake so the default snapshot captures AllSurfaces before any room
        // view is loaded over it.
        SnapOriginalState();
    }

    private void OnDestroy() {
        RoomEditorViewComponent.OnRoomControlChangeRequest -= HandleControlChangeRequest;
        RoomEditorViewComponent.OnSurfaceMoveRequest -= HandleSurfaceMoveRequest;
        RoomEditorViewComponent.OnSurfaceMoveCompleted -= HandleSurfaceMoveCompleted;
        RoomEditorViewComponent.OnDimensionsChangeRequest -= HandleDimensionsChangeRequest;
        RoomEditorViewComponent.OnRequestSelectSurface -= HandleSelectSurfaceFromScreenPoint;
        RoomEditorViewComponent.OnRoomCameraOrientationChangeRequest -= HandleRoomCameraOrientationChangeRequest;
        UndoManager.OnUndoStacksChanged -= HandleUndoStacksChanged;
        // Validators are cleared only if the cache was built. Reading Surfaces here would build it
        // just to tear it down.
        if (surfaces != null) {
            foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> pair in surfaces) {
                pair.Value.Validator = null;
            }
            surfaces = null;
        }
    }

    /// <summary>
    /// Set the scale of the green thing to be 1 m^3, fit to the current dimensional coefficient
    /// This needs to be called every time we set cmPerSceneUnit
    /// </summary>
    private void SetKnownObjectScale() {
        // The sizer is scaled to 100 cm in scene units. Example: 0.5 cm per unit gives scale 200.
        // Its centre is then lifted half its height above the floor so it rests on it.
        SizerObject.transform.localScale = new Vector3(
            100f / cmPerSceneUnit,
            100f / cmPerSceneUnit,
            100f / cmPerSceneUnit);
        SizerObject.transform.localPosition = new Vector3(
            SizerObject.transform.localPosition.x,
            SizerObject.transform.localScale.y / 2 + Surfaces[SurfaceManager.SurfaceType.FLOOR].transform.localPosition.y,
            SizerObject.transform.localPosition.z);
    }

    /// <summary>
    /// Reposition green thing to floor pos where try avoid clipping backwall but still be visible
    /// </summary>
    private void SetKnownObjectInitialPosition() {
        // Scale is set first because the height offset below reads the new scale.
        SetKnownObjectScale();
        Vector3 worldPoint = FindGoodSpotOnFloorForThingie(DistanceToStartKnownObjectInCm);
        Vector3 localPoint = AllSurfaces.transform.InverseTransformPoint(worldPoint);
        SizerObject.transform.localPosition = new Vector3(
            localPoint.x,
            SizerObject.transform.localScale.y / 2 + localPoint.y,
            localPoint.z);

        // The sizer is nudged out of any wall after placement.
        SizerObject.MoveToAvoidPenetratingSurfaces(Surfaces);
    }

    public void ShowRoomScaleControls() {
        foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> pair in Surfaces) {
            pair.Value.ShowGridHideWidget();
        }

        SetKnownObjectInitialPosition();
        SizerObject.gameObject.SetActive(true);
        RulerRenderer.ShowRuler(Edges, GetRoomCamera());
    }

    public void HideRoomScaleControls() {
        foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> pair in Surfaces) {
            pair.Value.HideGridShowWidget();
        }
        SizerObject.gameObject.SetActive(false);
        RulerRenderer.HideRuler();
    }

    /// <summary>
    /// Control/manipulation handling
    /// </summary>
    public void HandleSurfaceMoveRequest(SurfaceManager.SurfaceType type, Vector2 screenDelta) {
        if (Surfaces.ContainsKey(type)) {
            // Each axis is clamped to ±30 pixels with its sign kept. Abs(x)/x is only evaluated
            // when |x| > 30, so it never divides by zero. Example: (-45, 12) becomes (-30, 12).
            screenDelta.x = Mathf.Abs(screenDelta.x) > MAX_SCREEN_DELTA_MOVE_ALLOWED ? Mathf.Abs(screenDelta.x) / screenDelta.x * MAX_SCREEN_DELTA_MOVE_ALLOWED : screenDelta.x;
            screenDelta.y = Mathf.Abs(screenDelta.y) > MAX_SCREEN_DELTA_MOVE_ALLOWED ? Mathf.Abs(screenDelta.y) / screenDelta.y * MAX_SCREEN_DELTA_MOVE_ALLOWED : screenDelta.y;
            Surfaces[type].RequestMoveSurfaceByDelta(screenDelta);
            RepositionAllWidgets(type);
        } else {
            Debug.LogError("RoomManager::HandleSurfaceMoveRequest - unknown surface type: " + type);
        }
    }

    public void MoveSurfaceByVector(SurfaceManager.SurfaceType type, Vector3 delta) {
        if (Surfaces.ContainsKey(type)) {
            Surfaces[type].MoveSurfaceByDelta(delta);
        }
    }

    public void HandleSurfaceMoveCompleted() {
        RepositionAllWidgets();
    }

    /// <summary>
    /// Don't call true here from UI - use HandleSurfaceScaleRequest instead
    /// </summary>
    public bool HandleSurfacePushPullRequest(SurfaceManager.SurfaceType type, float factor, bool validateMove = true) {
        if (Surfaces.ContainsKey(type)) {
            // The unvalidated path marks the room dirty and refreshes edges itself, and always
            // reports success.
            if (!validateMove) {
                /// do the surface move, but don't send message complaining to ProjectEditor
                /// used for when we're performing undo/redo operation, in which case we know we're just undoing/
                /// Redoing a valid move that validated
                Surfaces[type].RequestPushPullSurface(factor, validateMove);
                RoomHasChanged();
                return true; 
            } else {
                /// send a message to ProjectEditor regardless of valid move or not, because we're attempting to 
                /// push/pull and we need to inform the listeners about every atempt to move
                return Surfaces[type].RequestPushPullSurface(factor, validateMove);
            }
        }
        return false;
    }

    /// <summary>
    /// The coefficient between centimeters and scene units has changed (that is, how many scene grid squares to a meter)
    /// </summary>
    private void HandleDimensionsChangeRequest(float delta) {
        // The new coefficient is clamped to [0.25, 2.5]. Example: 2.4 + 0.3 gives 2.5, and 0.3 -
        // 0.2 gives 0.25.
        float newCoefficient = Mathf.Min(MAX_DIMS_COEFFICIENT, Mathf.Max(MIN_DIMS_COEFFICIENT, cmPerSceneUnit + delta));
        roomDimensionsDirty = true;
        UpdateEdges();
        // The ruler is rebuilt from fresh edges before UpdateDimensionsCoefficient runs, because
        // that call reads RulerRenderer.RulerHeight and BestPosition to raise OnRulerChanged.
        RulerRenderer.ShowRuler(Edges, GetRoomCamera());
        // The ruler's edge is marked hidden on the edge renderer. HandleControlChangeRequest
        // resets it to Unknown when dimension editing ends.
        EdgeRenderer.HiddenEdge = RulerRenderer.RulerEdge;
        EdgeRenderer.UpdateRenderers(Edges);
        UpdateDimensionsCoefficient(newCoefficient);
        // Room size and the sizer scale must follow the coefficient update, since both read the
        // new cmPerSceneUnit.
        HandleRoomResized();
        SetKnownObjectScale();
        SizerObject.MoveToAvoidPenetratingSurfaces(Surfaces);
    }

    /// <summary>
    /// Highlight the surface at a screenpoint.
    /// </summary>
    public SurfaceManager.SurfaceType HandleSelectSurfaceFromScreenPoint(Vector2 screenPosition, bool deselectAll = false)
    {
        if (deselectAll)
        {
            // deselect all surfaces
            foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> pair in Surfaces)
            {
                pair.Value.SetSurfaceSelectionState(false);
            }
            return SurfaceManager.SurfaceType.NONE;
        }

        // select hit surface
        RaycastHit hit;
        SurfaceManager.SurfaceType hitType = GetSurfaceHit(screenPosition, out hit);
        foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> pair in Surfaces)
        {
            pair.Value.SetSurfaceSelectionState(pair.Key == hitType);
        }
        return hitType;
    }

    public bool HandleRoomCameraOrientationChangeRequest(Vector3 delta, bool requireValid = true) {

        // Euler angles are offset and rebuilt. On failure the previous angles are restored, and
        // the room is marked dirty only on success.
        Vector3 beforeAngles = RoomGrid.DefaultRoomCamera.transform.rotation.eulerAngles;
        Vector3 afterAngles = beforeAngles + delta;
        Quaternion q = Quaternion.Euler(afterAngles);
        RoomGrid.DefaultRoomCamera.transform.rotation = q;
        if (requireValid && !ValidateWallsVsCamera()) {
            Quaternion backupQ = Quaternion.Euler(beforeAngles);
            RoomGrid.DefaultRoomCamera.transform.rotation = backupQ;
            return false;
        }
        roomGeometryDirty = true;
        UpdateEdges();
        if (EdgeRenderer != null) {
            EdgeRenderer.OnEditingBox();
            EdgeRenderer.UpdateRenderers(Edges);
        }
        RepositionAllWidgets();

        return true;
    }

    /// <summary>
    /// Accessor for standardizing access to room camera
    /// </summary>
    public Camera GetRoomCamera()
    {
        return RoomGrid.DefaultRoomCamera;
    }

    private SurfaceManager.SurfaceType GetSurfaceHit(Vector2 screenPoint, out RaycastHit hit) {
        Camera camera = RoomGrid.DefaultRoomCamera;
        Ray ray = camera.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, float.MaxValue));
        RaycastHit[] hits = Physics.RaycastAll(ray, float.MaxValue);

        SurfaceManager.SurfaceType surfaceType = SurfaceManager.SurfaceType.NONE;
        hit = new RaycastHit();
        // RaycastAll returns hits in no guaranteed order, so the nearest selectable surface is
        // searched for. Hits without a SurfaceManager, and front-wall hits, are skipped so
        // selection passes through them. NONE and an empty hit mean nothing selectable was hit.
        if (hits.Length > 0) {
            float closestDist = float.MaxValue;
            for (int i = 0; i < hits.Length; i++) {
                if (hits[i].distance < closestDist) {
                    GameObject hitObject = hits[i].transform.gameObject;
                    SurfaceManager surface = (SurfaceManager)hitObject.GetComponent<SurfaceManager>();
                    if (surface != null && !TypesToIgnoreForSelect.Contains(surface.surfaceType)) {
                        closestDist = hits[i].distance;
                        surfaceType = surface.surfaceType;
                        hit = hits[i];
                    }
                }
            }
        }
        return surfaceType;
    }

    /// <summary>
    /// When we change the dimension coefficient, the size of the textures needs to update to keep a 30cm tile
    /// Notify subscribers like the ruler display
    /// </summary>
    private void UpdateDimensionsCoefficient(float newCoefficient) {
        cmPerSceneUnit = newCoefficient;
        // Every surface's texture scale follows the new coefficient before listeners hear of it.
        foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> pair in Surfaces) {
            pair.Value.UpdateTextureScale(cmPerSceneUnit);
        }
        /// for each client observing this event, they'll get a copy of the Newest coefficient
        if (OnRulerChanged != null) {
            // Subscribers receive the ruler length scaled by the coefficient, with its best
            // position in screen pixels. Example: ruler height 250 at coefficient 1.2 sends 300.
            float height = cmPerSceneUnit * RulerRenderer.RulerHeight;
            Vector3 screenPosition = this.GetRoomCamera().WorldToScreenPoint(RulerRenderer.BestPosition);
            OnRulerChanged(height, screenPosition);
        }
    }

    /// <summary>
    /// Set the visibility appropriately of each of the surface widgets, and the visibility of the relevant cages
    /// </summary>
    public void HandleControlChangeRequest(List<ControlType> activeControls) {
        bool moveGeometryControl = activeControls.Contains(ControlType.MoveGeometryControl);
        bool rotateRoomControl = activeControls.Contains(ControlType.RotateRoomControl);
        SetRotationControlsEnabled(rotateRoomControl);

        bool modifyDimensionsControl = activeControls.Contains(ControlType.ModifyDimensionsControl);
        SetScaleControlsEnabled(modifyDimensionsControl);
        if (EdgeRenderer != null) {
            UpdateEdges();
            if (modifyDimensionsControl) {
                EdgeRenderer.OnEditingDimensions();
                RulerRenderer.ShowRuler(Edges, GetRoomCamera());
            } else {
                EdgeRenderer.HiddenEdge = new EdgeType(EdgeType.EdgeCode.Unknown);
                EdgeRenderer.OnEditingBox();
                RulerRenderer.HideRuler();
            }
            EdgeRenderer.UpdateRenderers(Edges);
        } 
    }

    private void SetRotationControlsEnabled(bool enabled) {
    }

    public void EnableSurfaceMoveWidgets(bool enabled) {
        foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> pair in Surfaces) {
            pair.Value.EnableMoveWidget(enabled);
        }
        RepositionAllWidgets();
    }

    /// <summary>
    /// Make the widgets for each surface visible or not - scale widgets will stay hidden unless strictly scaling requested
    /// And back surface widget position is updates w.r.t. corners on the current edges set
    /// </summary>
    protected void RepositionAllWidgets(SurfaceManager.SurfaceType excludeType = SurfaceManager.SurfaceType.NONE) {
        Dictionary<EdgeType.EdgeCode, RoomSeamProxy> seams = CreateSeamsSet();
        Camera roomCamera = GetRoomCamera();
        // Cropping uses the room image texture size in pixels.
        Vector2 extentsForCropping = new Vector2(Singleton<ProjectEditor>.Instance.RoomImage.texture.width, Singleton<ProjectEditor>.Instance.RoomImage.texture.height);
        SurfacePolyExtractor polyExtractor = new SurfacePolyExtractor(seams, extentsForCropping, roomCamera);
        foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> pair in Surfaces)
        {
            // The surface being dragged is skipped so its widget is not moved under the pointer.
            if (excludeType == pair.Key) {
                continue;
            }
            Vector3 centerPos = Vector3.zero;
            pair.Value.ScaleMoveWidget();
            Vector3 widgetSizeInWorldUnits = pair.Value.MoveWidgetSizeWorldUnits();
            // Each widget is sized before measuring. It is moved only when a region at least 1.25×
            // its largest dimension is found; otherwise it stays where it was.
            float maxSize = Mathf.Max(new float[3] { widgetSizeInWorldUnits.x, widgetSizeInWorldUnits.y, widgetSizeInWorldUnits.z });
            float sizeThreshold = maxSize * 1.25f;
            if (polyExtractor.GetCentralPosition(pair.Value, ref centerPos, sizeThreshold)) {
                pair.Value.PositionWidget(centerPos);
            }
        }
        UpdateCurrentVisibility();
    }

    /// <summary>
    /// Update active cages visibility, and insert/remove objects from list of active objects for drag
    /// </summary>
    private void SetScaleControlsEnabled(bool enabled)
    {
        foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> pair in Surfaces) {
            pair.Value.SetScaleAllowed(enabled);
        }
    }

    /// <summary>
    /// Track the boundaries of the room
    /// </summary>
    private void HandleRoomResized()
    {
        // width = coefficient × back-wall x scale / 10. Example: scale 10 at coefficient 1 gives
        // 1. Height comes from the back wall's z scale and depth from the floor's z scale.
        width = cmPerSceneUnit * Surfaces[SurfaceManager.SurfaceType.BACKWALL].transform.localScale.x/10;
        height = cmPerSceneUnit * Surfaces[SurfaceManager.SurfaceType.BACKWALL].transform.localScale.z/10;
        depth = cmPerSceneUnit * Surfaces[SurfaceManager.SurfaceType.FLOOR].transform.localScale.z/10;
    }

    private void RoomHasChanged()
    {
        HandleRoomResized();
        roomGeometryDirty = true;
        roomDimensionsDirty = true;
        if (EdgeRenderer != null) {
            UpdateEdges();
            EdgeRenderer.UpdateRenderers(Edges);
        }
    }

    #region Data/View Sync
    /// <summary>
    /// We know something has changed, do we want to save now?
    /// </summary>
    public bool IsDirty()
    {
        return roomGeometryDirty || roomDimensionsDirty;
    }

    public bool IsOnlyRoomDimensionsDirty()
    {
        // True only when a dimension change is pending and no geometry change is.
        return roomDimensionsDirty && !roomGeometryDirty;
    }

    public bool AreRoomDimensionsDirty()
    {
        return roomDimensionsDirty;
    }

    public bool ValidateMove()
    {
        // surfaces are responsible for their accuracy and will readjust
        // we need to make sure the camera position is valid relative to the surfaces
        if (ValidateWallsVsCamera())
        {
            RoomHasChanged();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Verify alignments of walls and floor vs camera position perspective to make sure we can render nicely
    /// </summary>
    private bool ValidateWallsVsCamera()
    {
        Transform cameraTransform = RoomGrid.DefaultRoomCamera.transform;
        Vector3 cameraForward = cameraTransform.forward.normalized;

        // check each surface to camera
        foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> pair in Surfaces) {
            // Every surface's own camera test runs first, and the first failure ends validation.
            // The front wall is not in Surfaces, so it is never tested.
            if (!CheckSurfaceVsCamera(pair.Value)) {
                return false;
            }
        }

        Vector3 backWallUp = Surfaces[SurfaceManager.SurfaceType.BACKWALL].transform.up.normalized;
        Vector3 floorUp = Surfaces[SurfaceManager.SurfaceType.FLOOR].transform.up.normalized;
        Vector3 ceilingUp = Surfaces[SurfaceManager.SurfaceType.CEILING].transform.up.normalized;

        float backWallDot = Vector3.Dot(cameraForward, backWallUp);
        float floorDot = Vector3.Dot(cameraForward, floorUp);
        float ceilingDot = Vector3.Dot(cameraForward, ceilingUp);

        Vector3 cameraRight = cameraTransform.right;
        float floorRollDot = Vector3.Dot(cameraRight, floorUp);

        // if ALL of these are false, we're good.
        if (backWallDot > MaxBackCameraDotProduct)
        {
            return false;
        }
        if (floorDot > MaxFloorCeilingCameraDotProduct)
        {
            return false;
        }
        if (ceilingDot > MaxFloorCeilingCameraDotProduct)
        {
            return false;
        }
        if (Mathf.Abs(floorRollDot) > AbsMaxFloorRollDotProduct)
        {
            return false;
        }

        return true;
    }

    public bool CheckSurfaceVsCamera(SurfaceManager surface) {
        SurfaceManager.SurfaceType type = surface.surfaceType;
        Transform cameraTransform = RoomGrid.DefaultRoomCamera.transform;
        Vector3 cameraForward = cameraTransform.forward.normalized;
        Ray cameraRay = new Ray(cameraTransform.position, cameraForward);
        Dictionary<SurfaceManager.SurfaceType, Ray> oppositeCameraRays = new Dictionary<SurfaceManager.SurfaceType, Ray>()
        {
            { SurfaceManager.SurfaceType.CEILING, new Ray(cameraTransform.position, cameraTransform.up.normalized) },
            { SurfaceManager.SurfaceType.LEFTWALL, new Ray(cameraTransform.position, cameraTransform.right.normalized * -1) },
            { SurfaceManager.SurfaceType.RIGHTWALL, new Ray(cameraTransform.position, cameraTransform.right.normalized) },
            { SurfaceManager.SurfaceType.FLOOR, new Ray(cameraTransform.position, cameraTransform.up.normalized * -1) }
        };

        Vector3 surfaceUp = surface.transform.up.normalized;
        float surfaceDot = Vector3.Dot(cameraForward, surfaceUp);

        Plane surfacePlane = new Plane(surfaceUp, surface.transform.position);
        float cameraRayToSurfaceDist;
        bool intersect = surfacePlane.Raycast(cameraRay, out cameraRayToSurfaceDist);

        // A surface whose normal points the same way as the camera's view is seen from behind; if
        // the view ray also meets its plane, the pose fails.
        if ((surfaceDot > 0) && intersect) {
            return false;
        }

        // camera ray must intersect surface at a reasonable distance from camera
        if (intersect &&
            cameraRayToSurfaceDist < MinCameraDistanceFromSurface) {
            return false;
        }

        // opposite ray constrained to a certain distance from its normal surface
        if (oppositeCameraRays.ContainsKey(type)) {
            float oppositeRayToSurfaceDist;
            surfacePlane.Raycast(oppositeCameraRays[type], out oppositeRayToSurfaceDist);
            // Unity's Plane.Raycast reports a negative distance when the plane is behind the ray
            // and zero when the ray is parallel. Abs makes a plane within
            // MinCameraDistanceFromSurface on either side fail, and a parallel ray (distance 0)
            // always fails.
            if (Mathf.Abs(oppositeRayToSurfaceDist) < MinCameraDistanceFromSurface) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Make a copy of the current RoomView from backend, after up-syncing relevant room view settings
    /// </summary>
    public bool SaveIfNecessary()
    {
        if (IsDirty())
        {
            // The dirty flags are cleared only after the project save call. A clean room returns
            // false without saving.
            RoomView clone = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView();

            RoomGrid.SaveRoomGridToModel(clone);
            clone.CmPerSceneUnit = cmPerSceneUnit;
            clone.CameraFov = RoomGrid.DefaultRoomCamera.fieldOfView;
            // Only camera rotation and field of view are written back here, not its position.
            Quaternion rotation = RoomGrid.DefaultRoomCamera.transform.rotation;
            Rotation rot = new Rotation().Apply(rotation);
            clone.CameraTransform.Rotation = rot;

            Singleton<ProjectEditor>.Instance.Projects.SaveProject();
            roomGeometryDirty = false;
            roomDimensionsDirty = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Get back to a known dimensions after an initially created room has been wiped out
    /// </summary>
    public void ForceDefaultRoomSize(Camera uiCamera = null, RawImage roomImage = null) {
        width = DefaultWidth;
        height = DefaultHeight;
        depth = DefaultDepth;
        SetDefaultRoomSize();
        // CameraOffset is multiplied by 100. Example: (0, 1.5, 0) becomes (0, 150, 0).
        Vector3 camOffset = CameraOffset * 100f;
        RoomGrid.DefaultRoomCamera.transform.position = camOffset;
        CameraUtils.AlignCameraToImage(uiCamera, roomImage, RoomGrid.DefaultRoomCamera);
    }

    /// <summary>
    /// Wall, floor and ceiling positions are multiplied, not assigned. Each call therefore rescales
    /// the room from its current layout, so a fresh layout should be in place first, as
    /// ResetRoomViewWithYaw does. With UNITSIZE 1 the coefficient equals the dimension. Example: a
    /// left wall at x = -5 with width 2 moves to x = -10.
    /// </summary>
    private void SetDefaultRoomSize() {
        /// adjust x - the default wall and floor are tiled with 1x1 unit meshes (each 10 cm x 10 cm)
        /// we're tracking it in width and depth state all along,
        /// so user can shrink or grow (perhaps others) to our target dimensions as a go
        /// reset it to 0 and apply the default dimensions now
        float widthCoefficient = (width / UNITSIZE);
        // cmPerSceneUnit is assigned directly, so no texture rescale and no OnRulerChanged happen
        // here.
        cmPerSceneUnit = 1f;
        Vector3 before = Surfaces[SurfaceManager.SurfaceType.LEFTWALL].transform.localPosition;
        Surfaces[SurfaceManager.SurfaceType.LEFTWALL].transform.localPosition = new Vector3(
            Surfaces[SurfaceManager.SurfaceType.LEFTWALL].transform.localPosition.x * widthCoefficient,
            Surfaces[SurfaceManager.SurfaceType.LEFTWALL].transform.localPosition.y,
            Surfaces[SurfaceManager.SurfaceType.LEFTWALL].transform.localPosition.z
        );
        // Each HandleMoveAdjacentSurfaces call receives the position from before its own move.
        Surfaces[SurfaceManager.SurfaceType.LEFTWALL].HandleMoveAdjacentSurfaces(
            Surfaces[SurfaceManager.SurfaceType.LEFTWALL].transform, 
            before);
        before = Surfaces[SurfaceManager.SurfaceType.RIGHTWALL].transform.localPosition;
        Surfaces[SurfaceManager.SurfaceType.RIGHTWALL].transform.localPosition = new Vector3(
            Surfaces[SurfaceManager.SurfaceType.RIGHTWALL].transform.localPosition.x * widthCoefficient,
            Surfaces[SurfaceManager.SurfaceType.RIGHTWALL].transform.localPosition.y,
            Surfaces[SurfaceManager.SurfaceType.RIGHTWALL].transform.localPosition.z
        );
        Surfaces[SurfaceManager.SurfaceType.RIGHTWALL].HandleMoveAdjacentSurfaces(
            Surfaces[SurfaceManager.SurfaceType.RIGHTWALL].transform,
            before);

        float heightCoefficient = (height / UNITSIZE);
        before = Surfaces[SurfaceManager.SurfaceType.FLOOR].transform.localPosition;
        Surfaces[SurfaceManager.SurfaceType.FLOOR].transform.localPosition = new Vector3(
            Surfaces[SurfaceManager.SurfaceType.FLOOR].transform.localPosition.x,
            Surfaces[SurfaceManager.SurfaceType.FLOOR].transform.localPosition.y * heightCoefficient,
            Surfaces[SurfaceManager.SurfaceType.FLOOR].transform.localPosition.z
        );

        Surfaces[SurfaceManager.SurfaceType.FLOOR].HandleMoveAdjacentSurfaces(
            Surfaces[SurfaceManager.SurfaceType.FLOOR].transform,
            before);
        before = Surfaces[SurfaceManager.SurfaceType.CEILING].transform.localPosition;
        Surfaces[SurfaceManager.SurfaceType.CEILING].transform.localPosition = new Vector3(
            Surfaces[SurfaceManager.SurfaceType.CEILING].transform.localPosition.x,
            Surfaces[SurfaceManager.SurfaceType.CEILING].transform.localPosition.y * heightCoefficient,
            Surfaces[SurfaceManager.SurfaceType.CEILING].transform.localPosition.z
        );

        Surfaces[SurfaceManager.SurfaceType.CEILING].HandleMoveAdjacentSurfaces(
            Surfaces[SurfaceManager.SurfaceType.CEILING].transform,
            before);
        float depthCoefficient = (depth / UNITSIZE);
        before = Surfaces[SurfaceManager.SurfaceType.BACKWALL].transform.localPosition;
        Surfaces[SurfaceManager.SurfaceType.BACKWALL].transform.localPosition = new Vector3(
            Surfaces[SurfaceManager.SurfaceType.BACKWALL].transform.localPosition.x,
            Surfaces[SurfaceManager.SurfaceType.BACKWALL].transform.localPosition.y,
            Surfaces[SurfaceManager.SurfaceType.BACKWALL].transform.localPosition.z * depthCoefficient
        );

        Surfaces[SurfaceManager.SurfaceType.BACKWALL].HandleMoveAdjacentSurfaces(
            Surfaces[SurfaceManager.SurfaceType.BACKWALL].transform,
            before);

        before = FrontWallSurface.transform.localPosition;
        FrontWallSurface.transform.localPosition = new Vector3(
            FrontWallSurface.transform.localPosition.x,
            FrontWallSurface.transform.localPosition.y,
            FrontWallSurface.transform.localPosition.z * depthCoefficient
            );
        FrontWallSurface.HandleMoveAdjacentSurfaces(
            FrontWallSurface.transform,
            before);

        // The sizer is placed for the new size but left hidden until ShowRoomScaleControls.
        SetKnownObjectInitialPosition();
        SizerObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Get a backup state of the room surfaces before entering the editor, which we can use to
    /// reset the room to when exiting.  It's pretty gross we have to do a clone everytime
    /// </summary>
    public void TakeSurfaceSnapshot() {
        // The previous snapshot is destroyed before cloning so only one exists. The clone is
        // inactive, so it neither renders nor receives raycasts.
        if (allSurfacesSnapshot != null) {
            Destroy(allSurfacesSnapshot);
        }
        allSurfacesSnapshot = Instantiate(AllSurfaces);
        allSurfacesSnapshot.SetActive(false);
        allSurfacesSnapshot.name = "LastSurfaceSnapshot";
        allSurfacesSnapshot.transform.SetParent(transform, true);
        // Only the camera transform is captured. Field of view is not.
        cameraTransformSnapshot = new TransformItem();
        cameraTransformSnapshot.Apply(RoomGrid.DefaultRoomCamera.transform);
    }

    /// <summary>
    /// Take a snapshot of the default rooms on game start
    /// Ordinarily this does not change, but when we ovrride with AWS roomview, 
    /// we would loose the authentic default room if we didn't save it here
    /// </summary>
    private void SnapOriginalState() {
        // The default snapshot is taken once per manager. Later calls do not replace it.
        if (defaultAllSurfacesSnapshot == null) {
            defaultAllSurfacesSnapshot = Instantiate(AllSurfaces);
            defaultAllSurfacesSnapshot.SetActive(false);
            defaultAllSurfacesSnapshot.name = "DefaultSurfacesSnapshot";
            defaultAllSurfacesSnapshot.transform.SetParent(transform, true);
            width = DefaultWidth;
            height = DefaultHeight;
            depth = DefaultDepth;
        }
    }

    /// <summary>
    /// Back out of an edit session - reset to default surface options
    /// </summary>
    public void ResetRoomToLastSnapshot (RoomView roomView) {
        // Without a snapshot nothing is restored, neither room nor camera.
        if (allSurfacesSnapshot == null) {
            Debug.Log("No snapshot to restore!");
            return;
        }
        ResetAllSurfaces(allSurfacesSnapshot);
        // The list is cleared so RoomGrid.ConfigureRoomView fills it from the restored surfaces.
        roomView.Surfaces.Clear();
        RoomGrid.ConfigureRoomView(roomView);
        roomView.CameraTransform = cameraTransformSnapshot.Clone();
        cameraTransformSnapshot.ApplyToTransform(RoomGrid.DefaultRoomCamera.transform);
        UpdateInitialVisibility();
    }

    /// <summary>
    /// Reload the room with the original default view and room setup
    /// </summary>
    public void ResetRoomViewWithYaw (RoomView roomView, float yaw = 0f) {
        // Dimensions must be reset before ConfigureRoomView, because SetDefaultRoomSize reads
        // width, height and depth.
        width = DefaultWidth;
        height = DefaultHeight;
        depth = DefaultDepth;
        ResetAllSurfaces(defaultAllSurfacesSnapshot);
        ConfigureRoomView(roomView);
        // The return value is ignored. A rejected yaw leaves the camera where ConfigureRoomView
        // put it.
        HandleRoomCameraOrientationChangeRequest(new Vector3(0f, yaw, 0f));
        UpdateInitialVisibility();
    }

    private void ResetAllSurfaces(GameObject newAllSurfaces) {
        // Unity's Destroy takes effect at end of frame, so the old hierarchy still exists this
        // frame. All lookups below therefore search the new instance, not the whole scene.
        Destroy(AllSurfaces);
        AllSurfaces = Instantiate(newAllSurfaces);
        // Instantiate appends "(Clone)" to the name, so the fixed name is restored.
        AllSurfaces.name = "AllSurfaces";
        AllSurfaces.transform.SetParent(transform, true);
        AllSurfaces.SetActive(true);
        RoomGrid.OnAllSurfacesReset(AllSurfaces);
        // Every lazily cached child reference is cleared so the getters search the new hierarchy
        // instead of holding objects from the destroyed one.
        surfacesParent = null;
        furnitureParent = null;
        countersParent = null;
        surfaces = null;
        frontWallSurface = null;
        gridView = null;
        // The renderers and sizer are rebound to the clone's children. The old references belong
        // to the hierarchy being destroyed.
        EdgeRenderer = AllSurfaces.GetComponentInChildren<RoomEdgeRenderer>(true);
        EdgeRenderer.name = "EdgeLines-Live";
        EdgeRenderer.OnEditingBox();
        RulerRenderer = AllSurfaces.GetComponentInChildren<RoomRulerRenderer>(true);
        RulerRenderer.name = "Ruler-Live";
        SizerObject = AllSurfaces.GetComponentInChildren<UserMovableObject>(true);
    }
    /// <summary>
    /// Configure our new room view for either new visuals
    /// </summary>
    /// <param name="roomView"></param>
    public void ConfigureRoomView(RoomView roomView)
    {
        SetDefaultRoomSize();
        // The same ×100 offset goes to the model's camera and, when one exists, to the photo's
        // camera.
        Vector3 camOffset = CameraOffset * 100f;
        roomView.CameraTransform.Position.Apply(camOffset);
        if (roomView.Photo != null && roomView.Photo.CameraTransform != null)
        {
            roomView.Photo.CameraTransform.Position.Apply(camOffset);
        }
        roomView.CmPerSceneUnit = roomView.GetCmToSceneUnit();
        roomView.CameraTransform.ApplyToTransform(RoomGrid.DefaultRoomCamera.transform);
        if (roomView.Surfaces.Count == 0)
        {
            /// No surfaces added to this room view, so we can configure it for new data
            RoomGrid.ConfigureRoomView(roomView);
        }
        else
        {
            /// The surfaces have been added to this room view, so this is existing content data
            /// that we themselves should upsync into this data structure for consistency
            RoomGrid.SaveRoomGridToModel(roomView);

        }
        UpdateInitialVisibility();
    }

    /// <summary>
    /// Given another set of roomManager surface setups, sync ours to them
    /// In cases where something like a door is embedded with custom variable size,
    /// We want to try try make sure we're not "losing context" if we defer to the
    /// defaulted surface size from an AWS view
    /// </summary>
    public void SetTransformFromRoom(RoomManager other) {
        foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> pair in Surfaces) {
            if (other.Surfaces.ContainsKey(pair.Key)) {
                pair.Value.transform.localPosition = other.Surfaces[pair.Key].transform.localPosition;
                pair.Value.transform.localScale = other.Surfaces[pair.Key].transform.localScale;
                pair.Value.UpdateTextureScale(0f);
            }
        }

        GetRoomCamera().transform.localPosition = other.GetRoomCamera().transform.localPosition;
        GetRoomCamera().transform.localRotation = other.GetRoomCamera().transform.localRotation;

        GetRoomCamera().fieldOfView = other.GetRoomCamera().fieldOfView;
        AllSurfaces.transform.localPosition = other.AllSurfaces.transform.localPosition;
        AllSurfaces.transform.localRotation = other.AllSurfaces.transform.localRotation;
        AllSurfaces.transform.localScale = other.AllSurfaces.transform.localScale;
        Debug.Log("[QUADS] After Room Match Room Camera Was: " + GetRoomCamera().transform.rotation.eulerAngles);
        roomGeometryDirty = true;
        UpdateEdges();
        if (EdgeRenderer != null) {
            EdgeRenderer.OnEditingBox();
            EdgeRenderer.UpdateRenderers(Edges);
        }
    }

    public void SetEdgeVisibility(bool visibleEdges) {
        if (EdgeRenderer != null) {
            EdgeRenderer.gameObject.SetActive(visibleEdges);
        }
    }

    public void SetGridAlpha(float alpha) {
        foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> pair in Surfaces) {
            pair.Value.SetDefaultMaterialAlpha(alpha);
        }
    }

    /// <summary>
    /// Get internal state synced to passed external state
    /// 
    /// </summary>
    public void LoadRoomGridFromModel(RoomView roomView, Camera uiCamera, RawImage roomImage) {
        // The coefficient is set before the grid loads. It is reapplied after loading so textures
        // and the ruler event match the loaded surfaces.
        cmPerSceneUnit = roomView.GetCmToSceneUnit();

        RoomGrid.LoadRoomGridFromModel(roomView, uiCamera, roomImage);

        UpdateDimensionsCoefficient(cmPerSceneUnit);

        UpdateEdges();

        if (EdgeRenderer != null) {
            EdgeRenderer.OnEditingBox();
            EdgeRenderer.UpdateRenderers(Edges);
        }

        // Room size is computed after the coefficient is final.
        HandleRoomResized();
        UpdateInitialVisibility();
    }

    /// <summary>
    /// Once the room is loaded, we want to update him in frame after camera came
    /// into correct position
    /// </summary>
    private void UpdateInitialVisibility() {
        // A 0.1 s delay lets the camera settle into its loaded pose before visibility is tested
        // against its frustum.
        LeanTween.delayedCall(0.1f,
            delegate {
                // The callback can fire after this component is destroyed. Unity's overloaded ==
                // null catches that case.
                if (this == null) {
                    return;
                }
                UpdateCurrentVisibility();
            });
    }

    private void UpdateCurrentVisibility() {
        Plane[] renderFrustum = GeometryUtility.CalculateFrustumPlanes(RoomGrid.DefaultRoomCamera);
        foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> pair in Surfaces) {
            pair.Value.UpdateInitialVisibility(renderFrustum);
        }
    }

    /// <summary>
    /// This is a convenient way to get a size scale for various standard size objects that you would scale with a room
    /// For example, window size.  Some objects may not be defined relative to a 2.5m size and may require further variance per object
    /// </summary>
    public static float GetGridDimensionInMeters(float dimsCoefficient) {
        // A coefficient of zero or less gives the same result as 1. Example: 0.25 gives 2.5.
        if (dimsCoefficient <= 0) {
            return 10;
        }
        return dimsCoefficient * 10;
    }

    /// <summary>
    /// Create a bounding box representing the room state
    /// </summary>    
    public Bounds GetBounds(RoomView roomView)
    {
        float cmPerUnit = cmPerSceneUnit;
        if (cmPerUnit <= 0) {
            Debug.LogError("cmPerSceneUnit = 0, setting to default of 1");
            cmPerUnit = 1f;
        }
        // Metres are turned into scene units through cm. Example: width 1 at 1 cm per unit gives
        // 100 units. A coefficient of zero or less is treated as 1 to avoid dividing by zero.
        Bounds bounds = new Bounds(Vector3.zero, 
            new Vector3(width * cmPerSceneMetre / cmPerUnit, height * cmPerSceneMetre / cmPerUnit, depth * cmPerSceneMetre / cmPerUnit));

        // The centre is the midpoint between opposing surfaces in local space.
        Vector3 centerPoint = new Vector3(
            .5f * (Surfaces[SurfaceManager.SurfaceType.RIGHTWALL].transform.localPosition.x + Surfaces[SurfaceManager.SurfaceType.LEFTWALL].transform.localPosition.x),
            .5f * (Surfaces[SurfaceManager.SurfaceType.FLOOR].transform.localPosition.y + Surfaces[SurfaceManager.SurfaceType.CEILING].transform.localPosition.y),
            .5f * (FrontWallSurface.transform.localPosition.z + Surfaces[SurfaceManager.SurfaceType.BACKWALL].transform.localPosition.z)
        );

        bounds.center = centerPoint;
        return bounds;
    }

    /// <summary>
    /// Seams are recomputed from current surfaces and camera on each call.
    /// </summary>
    public Dictionary<EdgeType.EdgeCode, RoomSeamProxy> CreateSeamsSet() {
        return RoomSeamProxy.CreateSeams(Surfaces, RoomGrid.DefaultRoomCamera);
    }

    public SurfacePolyExtractor GetPolyExtractor() {
        Dictionary<EdgeType.EdgeCode, RoomSeamProxy> seams = CreateSeamsSet();
        Camera roomCamera = GetRoomCamera();
        Vector2 extentsForCropping = new Vector2(Singleton<ProjectEditor>.Instance.RoomImage.texture.width, Singleton<ProjectEditor>.Instance.RoomImage.texture.height);
        SurfacePolyExtractor polyExtractor = new SurfacePolyExtractor(seams, extentsForCropping, roomCamera);
        return polyExtractor;
    }
    #endregion /Data-View Sync

    #region Edge Calculations
    /// <summary>
    /// Currently no edges are raycastable.  We need to move the 2 walls to the L/R edges still
    /// </summary>
    private void UpdateEdges() {
        // Edges are rebuilt from scratch on every call. None are produced without a back wall, and
        // the front wall never adds any.
        Edges.Clear();
        float quadSize = 5;
        if (Surfaces.ContainsKey(SurfaceManager.SurfaceType.BACKWALL)) {
            Transform backWall = Surfaces[SurfaceManager.SurfaceType.BACKWALL].transform;
            // quadSize 5 is half of the 10 scene units each unit of wall scale spans, so corners
            // sit at position ± scale × 5. Example: back wall scale x = 2, z = 1.5 gives corners
            // at x ±10 and y ±7.5. The wall's local z scale acts as its height.
            Vector3 backTopLeft = backWall.localPosition + new Vector3(-backWall.localScale.x * quadSize, backWall.localScale.z * quadSize, 0);
            Vector3 backTopRight = backWall.localPosition + new Vector3(backWall.localScale.x * quadSize, backWall.localScale.z * quadSize, 0);
            Vector3 backBottomLeft = backWall.localPosition + new Vector3(-backWall.localScale.x * quadSize, -backWall.localScale.z * quadSize, 0);
            Vector3 backBottomRight = backWall.localPosition + new Vector3(backWall.localScale.x * quadSize, -backWall.localScale.z * quadSize, 0);

            Edges.Add(new RoomEdgeSegment(backTopLeft, backTopRight,
                new EdgeType(SurfaceManager.SurfaceType.BACKWALL, SurfaceManager.SurfaceType.CEILING)));
            Edges.Add(new RoomEdgeSegment(backTopLeft, backBottomLeft,
                new EdgeType(SurfaceManager.SurfaceType.BACKWALL, SurfaceManager.SurfaceType.LEFTWALL)));
            Edges.Add(new RoomEdgeSegment(backTopRight, backBottomRight,
                new EdgeType(SurfaceManager.SurfaceType.BACKWALL, SurfaceManager.SurfaceType.RIGHTWALL)));
            Edges.Add(new RoomEdgeSegment(backBottomLeft, backBottomRight,
                new EdgeType(SurfaceManager.SurfaceType.BACKWALL, SurfaceManager.SurfaceType.FLOOR)));

            if (Surfaces.ContainsKey(SurfaceManager.SurfaceType.LEFTWALL)) {
                Transform leftWall = Surfaces[SurfaceManager.SurfaceType.LEFTWALL].transform;
                // Side-wall edges run from the back corners toward -z for the wall's full length
                // (scale × 10). Example: scale 3 gives 30 units.
                Vector3 leftTopRight = backTopLeft + new Vector3(0, 0, -leftWall.localScale.x * quadSize * 2);
                Vector3 leftBotomRight = backBottomLeft + new Vector3(0, 0, -leftWall.localScale.x * quadSize * 2);
                Edges.Add(new RoomEdgeSegment(backTopLeft, leftTopRight,
                    new EdgeType(SurfaceManager.SurfaceType.LEFTWALL, SurfaceManager.SurfaceType.CEILING)));
                Edges.Add(new RoomEdgeSegment(backBottomLeft, leftBotomRight,
                    new EdgeType(SurfaceManager.SurfaceType.LEFTWALL, SurfaceManager.SurfaceType.FLOOR)));
            }

            if (Surfaces.ContainsKey(SurfaceManager.SurfaceType.RIGHTWALL)) {
                Transform rightWall = Surfaces[SurfaceManager.SurfaceType.RIGHTWALL].transform;
                Vector3 rightTopRight = backTopRight + new Vector3(0, 0, -rightWall.localScale.x * quadSize * 2);
                Vector3 rightBottomRight = backBottomRight + new Vector3(0, 0, -rightWall.localScale.x * quadSize * 2);
                Edges.Add(new RoomEdgeSegment(backTopRight, rightTopRight,
                    new EdgeType(SurfaceManager.SurfaceType.RIGHTWALL, SurfaceManager.SurfaceType.CEILING)));
                Edges.Add(new RoomEdgeSegment(backBottomRight, rightBottomRight,
                    new EdgeType(SurfaceManager.SurfaceType.RIGHTWALL, SurfaceManager.SurfaceType.FLOOR)));

            }
        }


    }
    #endregion Edge Calculations

    

    public void UpdateReflectionProbe(Vector3 size)
    {
        if (this.ReflectionProbeHelper != null)
        {
            this.ReflectionProbeHelper.SetSize(size);
            this.ReflectionProbeHelper.UpdateReflectionProbe(CreateSeamsSet(), Surfaces, GetRoomCamera(), FrontWallSurface.transform, Surfaces[SurfaceManager.SurfaceType.FLOOR].transform);
        }
    }

    public bool RotateAroundCorner(EdgeType.EdgeCode corner, float amount, bool unconstrained=false) {
        var seams = CreateSeamsSet();
        if (!seams.ContainsKey(corner)) {
            Debug.Log("Seam " + corner.ToString() + " Not available");
            return false;
        }
        RoomSeamProxy proxy = seams[corner];
        Vector3 corner1 = proxy.GetEdge().pt1;
        Vector3 corner2 = proxy.GetEdge().pt2;
        // The rotation runs around the seam line through corner1. If validation fails, rotating by
        // -amount undoes it. unconstrained skips the check entirely.
        Vector3 axis = (corner1 - corner2).normalized;
        AllSurfaces.transform.RotateAround(corner1, axis, amount);
        if (!unconstrained && !ValidateWallsVsCamera()) {
            AllSurfaces.transform.RotateAround(corner1, axis, -amount);
            return false;
        }
        return true;
    }

    void Update() {
        if (Input.GetKey(KeyCode.LeftArrow)) {
            // Each frame an arrow key is held turns the room 1.5 degrees about the right-back
            // seam. Left wins if both keys are held.
            RotateAroundCorner(EdgeType.EdgeCode.RightBack, 1.5f);
        } else if (Input.GetKey(KeyCode.RightArrow)) {
            RotateAroundCorner(EdgeType.EdgeCode.RightBack, -1.5f);
        }
    }
    #region Heinous placement work
    /// <summary>
    /// Find a good spot to drop our measurement measurer thingy 
    /// X and Z are indicated by a forward vector to the floor from 
    /// the camera in the floor plane.
    /// y is non-obvious, 0'ed at floory, so find winners of raycasts to
    /// back and side wall and pick the closet winner's y to use
    /// Y is in local space
    /// </summary>
    public Vector3 FindGoodSpotOnFloorForThingie(float cmInFrontOfCamera) {
        // The distance is converted from cm to scene units. Example: 160 cm at 1 cm per unit is
        // 160 units, and at 2 cm per unit it is 80.
        float dist = cmInFrontOfCamera / cmPerSceneUnit;
        ///hack for reasonable determination of y... need to move on
        Transform backWall = Surfaces[SurfaceManager.SurfaceType.FLOOR].transform;
        Vector3 groundDown = -backWall.up;
        Transform cameraTransform = GetRoomCamera().transform;
        Plane floorPlane = new Plane(backWall.up, backWall.position);
        // This is the fallback point: the spot ahead of the camera past the near plane, flattened
        // to the floor's world height. Every early return uses it.
        Vector3 cameraForwardOnFloor = cameraTransform.position + (GetRoomCamera().nearClipPlane + dist) * cameraTransform.forward;
        cameraForwardOnFloor = new Vector3(cameraForwardOnFloor.x, backWall.position.y, cameraForwardOnFloor.z);

        Ray downTowardFloor = new Ray(cameraTransform.position, groundDown);
        float rayDistance;
        Vector3 firstForward = Vector3.zero;
        Vector3 finalForward = Vector3.zero;
        if (!floorPlane.Raycast(downTowardFloor, out rayDistance)) {
            Debug.Log("Cant hit floor, fallback fallback!");
            return cameraForwardOnFloor;
        }
        firstForward = downTowardFloor.GetPoint(rayDistance);

        /// raycast forward
        Vector3 camForward = cameraTransform.forward;
        // Only colliders on the floor's layer are hit. The last back or side wall hit in array
        // order wins, not the nearest one.
        int wallLayer = 1 << Surfaces[SurfaceManager.SurfaceType.FLOOR].gameObject.layer;
        RaycastHit[] hits = Physics.RaycastAll(cameraTransform.position, camForward, float.MaxValue, wallLayer);
        Vector3 wallHitPoint = Vector3.zero;
        foreach (RaycastHit hit in hits) {
            SurfaceManager surface = ((GameObject)hit.collider.gameObject).GetComponent<SurfaceManager>();
            if (hit.collider != null && surface != null) {
                if (surface.surfaceType == SurfaceManager.SurfaceType.BACKWALL ||
                    surface.surfaceType == SurfaceManager.SurfaceType.LEFTWALL ||
                    surface.surfaceType == SurfaceManager.SurfaceType.RIGHTWALL) {
                    wallHitPoint = hit.point;
                }
            }
        }
        // Vector3.zero doubles as "no wall hit".
        if (wallHitPoint.Equals(Vector3.zero)) {
            Debug.Log("Didn't hit anything, back out");
            return cameraForwardOnFloor;
        }

        Ray downTowardFloor2 = new Ray(wallHitPoint, groundDown);
        if (!floorPlane.Raycast(downTowardFloor2, out rayDistance)) {
            Debug.Log("Cant hit floor, fallback fallback!");
            return cameraForwardOnFloor;
        }
        finalForward = downTowardFloor2.GetPoint(rayDistance);


        Vector3 floorGroundProj = finalForward - firstForward;
        // If a wall is closer than the requested distance, the point stops 0.5 units short of the
        // wall's foot. Example: dist 160 with a wall 100 away gives 99.5. The result is in world
        // space, and SetKnownObjectInitialPosition converts it to local space.
        if (floorGroundProj.magnitude < dist) {
            dist = floorGroundProj.magnitude - .5f;
        }

        Vector3 yForwardPoint = firstForward + floorGroundProj.normalized*dist;
        return yForwardPoint;
    }
    #endregion

    /// <summary>
    /// Find the wall torwards the camera at the middle, then compare the distance of the left and right corners
    /// In doing so, when changing the scale, we can keep the wall_to_ceiling height struck
    /// Might need to be changed at a future date to support a different degree of freedom
    /// </summary>
    public float SetCmPerSceneUnitForCeilingHeight(float requestedHeightInCm) {
        Dictionary<EdgeType.EdgeCode, RoomSeamProxy> seams = CreateSeamsSet();
        // Without a RightBack seam nothing changes and the current coefficient is returned.
        if (!seams.ContainsKey(EdgeType.EdgeCode.RightBack)) {
            /// return our current scale state
            return cmPerSceneUnit;
        }
        RoomSeamProxy proxy = seams[EdgeType.EdgeCode.RightBack];
        RoomEdgeSegment segment = proxy.GetEdge();
        /// take the magnitude of our longest edge, which has a known cm length
        /// Drop the units to a scale coefficient as done from value in Update method
        float edgeLength = segment.Length;
        // The coefficient is the requested length over the seam's scene length, then clamped.
        // Example: 250 cm over 200 units gives 1.25, and 300 over 100 gives 3, clamped to 2.5. A
        // zero-length seam yields infinity, which also clamps to 2.5.
        float newCoefficient = requestedHeightInCm / edgeLength;
        newCoefficient = Mathf.Min(MAX_DIMS_COEFFICIENT, Mathf.Max(MIN_DIMS_COEFFICIENT, newCoefficient));
        UpdateDimensionsCoefficient(newCoefficient);
        return newCoefficient;

    }

    public void AllowEdgeRender(bool allowed) {
        EdgeRenderer.DontRender = !allowed;
    }

    #region Snap to/Drag onto methods
    public delegate void RuntimeDimensionsChanged(float newDimsCoefficient, Vector3 rulerScreenPosition);
    
    /// <summary>
    /// Visibility settings are reapplied on every undo or redo stack change.
    /// </summary>
    private void HandleUndoStacksChanged(int undoCount, int redoCount) {
        /// Put things in a known state for the current device
        visibilitySettings.Apply(this);
    }

    public void ClearSnappableSurfaces() {
        foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> pair in Surfaces) {
            pair.Value.SetSurfaceSelectionState(false);
        }
    }
    #endregion Snap to/Drag onto methods
}
