/*
 * The manager keeps a list of the room objects it has made, pruned of destroyed entries on each
 * read, plus the current selection and a snapshot of the room objects as RoomObjectItems.
 * CreateRoomObject is the single path that makes objects: counters go through CreateCounter and
 * the counter factory, and everything else is made from the default prefab. The project editor's
 * undo works by snapshots. InitializeSurfaceHistory sets the starting snapshot. Each
 * PushUndoableCommand pairs the last snapshot with the new one in a RoomObjectChangeCommand, and
 * RestoreRoomObjects rebuilds the scene from either snapshot. Operations on a counter part act on
 * its top counter.
 */
using System.Collections.Generic;
using UnityEngine;
using IO.Swagger.Model;

/// <summary>
/// Keeps the room objects (counters, furniture, area rugs, wall art) of the open project: which one is selected, adding,
/// replacing and deleting them, moving, turning, lifting and scaling them, saving them into and loading them from the
/// project's room view, and the undoable commands for their changes. Counters live under the room's CountersParent,
/// the other objects under its FurnitureParent.
/// </summary>
public class RoomObjectManager : MonoBehaviour
{
    public delegate void RoomObjectSelected(RoomObject roomObject);
    /// <summary>
    /// Raised on every set of CurrentlySelectedRoomObject, with null when the selection is cleared,
    /// and again when the same object is set twice.
    /// </summary>
    public static event RoomObjectSelected OnRoomObjectSelected;

    /// <summary>
    /// Raised with the product when no prefab, no RoomObject component or no material can be had
    /// for it.
    /// </summary>
    public static event RoomObject.LoadfailureDelegate OnProductLoadFailure;

    /// <summary>
    /// The geometry of "plane" room objects (area rugs).
    /// </summary>
    public GameObject AreaRugPlanePrefab;

    /// <summary>
    /// Wall art is first hung this high on the back wall.
    /// </summary>
    private const float WALL_ART_HEIGHT_IN_CM = 150f;

    /// <summary>
    /// Optional; when it is not set, RoomObjectsCamera falls back to the room camera and LateUpdate
    /// does nothing.
    /// </summary>
    [SerializeField]
    private Camera roomObjectsCamera;

    /// <summary>
    /// May hold objects Unity has since destroyed; read it through LiveRoomObjects, which drops
    /// them first.
    /// </summary>
    private readonly List<RoomObject> roomObjects = new List<RoomObject>();
    private RoomObject currentlySelectedRoomObject;
    /// <summary>
    /// The room objects the next pushed command will undo to; replaced by InitializeSurfaceHistory,
    /// PushUndoableCommand and RestoreRoomObjects.
    /// </summary>
    private List<RoomObjectItem> lastSnapshot = new List<RoomObjectItem>();
    /// <summary>
    /// Product ids of every object in any snapshot pushed since the history started, so a product
    /// still counts as used after its object is deleted.
    /// </summary>
    private readonly HashSet<string> sessionProductIds = new HashSet<string>();
    /// <summary>
    /// The cm per scene unit the current layout was built at; it stays zero until
    /// LoadRoomObjectsFromModel sets it, and while it is zero, HandleRoomDimensionsChanged only
    /// records the new value.
    /// </summary>
    private float layoutCmPerSceneUnit;
    private ProjectEditor editor;

    #region Properties

    /// <summary>
    /// The camera the room objects are seen (and hit) through: the manager's own camera, kept on the room camera, or the room camera.
    /// </summary>
    public Camera RoomObjectsCamera
    {
        get
        {
            if (roomObjectsCamera != null)
            {
                return roomObjectsCamera;
            }
            return Room != null ? Room.GetRoomCamera() : null;
        }
    }

    public RoomObject CurrentlySelectedRoomObject
    {
        get
        {
            // A destroyed selection compares equal to null under Unity's equality; storing a real
            // null keeps later reads from holding on to the destroyed object.
            if (currentlySelectedRoomObject == null)
            {
                currentlySelectedRoomObject = null;
            }
            return currentlySelectedRoomObject;
        }
        set
        {
            // Turns a destroyed object passed in into a real null in the same way.
            RoomObject selection = value != null ? value : null;
            // The old selection loses its Selected flag only when a different object, or none, is
            // chosen, so setting the same object again leaves it selected.
            if (CurrentlySelectedRoomObject != null && CurrentlySelectedRoomObject != selection)
            {
                CurrentlySelectedRoomObject.Selected = false;
            }
            currentlySelectedRoomObject = selection;
            if (selection != null)
            {
                selection.Selected = true;
            }
            if (OnRoomObjectSelected != null)
            {
                OnRoomObjectSelected(selection);
            }
        }
    }

    private ProjectEditor Editor
    {
        get
        {
            // Fetched again whenever it is null, so members reached through Editor work even
            // before Awake has set the field.
            if (editor == null)
            {
                editor = Singleton<ProjectEditor>.Instance;
            }
            return editor;
        }
    }

    private RoomManager Room
    {
        get { return Editor.SharedRoomInstance; }
    }

    private RoomView View
    {
        // Null when no project is open; most callers return early on it.
        get { return Editor.Projects.CurrentProject != null ? Editor.Projects.CurrentProject.DefaultView() : null; }
    }

    private float CmPerSceneUnit
    {
        // Falls back to 1 with no view, so the cm-to-scene-unit divisions below always have a
        // divisor.
        get { return View != null ? View.GetCmToSceneUnit() : 1f; }
    }

    private List<RoomObject> LiveRoomObjects
    {
        get
        {
            // Removes destroyed objects from the list as a side effect of every read.
            roomObjects.RemoveAll(roomObject => roomObject == null);
            return roomObjects;
        }
    }

    #endregion

    private void Awake()
    {
        // LateUpdate reads the field directly, so it is filled here rather than left to the lazy
        // Editor property.
        editor = Singleton<ProjectEditor>.Instance;
    }

    /// <summary>
    /// Keeps the room objects' camera on the room camera.
    /// </summary>
    private void LateUpdate()
    {
        if (roomObjectsCamera == null || editor == null || editor.SharedRoomInstance == null)
        {
            return;
        }
        Camera roomCamera = editor.SharedRoomInstance.GetRoomCamera();
        // Copying pose and field of view each frame keeps the objects drawn by this camera lined
        // up with what the room camera sees.
        if (roomCamera != null && roomCamera != roomObjectsCamera)
        {
            roomObjectsCamera.transform.position = roomCamera.transform.position;
            roomObjectsCamera.transform.rotation = roomCamera.transform.rotation;
            roomObjectsCamera.fieldOfView = roomCamera.fieldOfView;
        }
    }

    #region Adding and deleting

    /// <summary>
    /// Adds a room object for the selection and selects it. When it replaces another object it takes that one's place
    /// (a counter also its size and base); the caller deletes the replaced object.
    /// </summary>
    public RoomObject AddRoomObjectAndHighlight(RoomObjectSelection roomObjectSelection, RoomObject replace = null)
    {
        // Null when there is no room, selection, product or usable prefab; the selection is left
        // as it was.
        RoomObject roomObject = CreateRoomObject(roomObjectSelection, replace);
        if (roomObject != null)
        {
            CurrentlySelectedRoomObject = roomObject;
        }
        return roomObject;
    }

    public void DeleteRoomObject(RoomObject roomObject = null)
    {
        // A counter part resolves to its top counter, so deleting any part removes the whole
        // counter; with no argument the selection is deleted.
        RoomObject target = TopObject(roomObject != null ? roomObject : CurrentlySelectedRoomObject);
        if (target == null)
        {
            return;
        }
        roomObjects.Remove(target);
        if (CurrentlySelectedRoomObject == target)
        {
            CurrentlySelectedRoomObject = null;
        }
        // Hidden at once because Destroy only takes effect at the end of the frame; the list and
        // the selection already forget it above.
        target.gameObject.SetActive(false);
        Destroy(target.gameObject);
    }

    /// <summary>
    /// The object to edit when an editor of the category opens: the selected one, else the first of the category
    /// (furniture stands for every non-counter object). A room without counters gets the default counter.
    /// </summary>
    public RoomObject RequestDefaultEditableRoomObjectOfCategory(ProductCategory.Category category)
    {
        RoomObject selected = TopObject(CurrentlySelectedRoomObject);
        if (selected != null && IsOfCategory(selected, category))
        {
            return selected;
        }
        // Falls back to the first matching object in list order.
        foreach (RoomObject roomObject in LiveRoomObjects)
        {
            if (IsOfCategory(roomObject, category))
            {
                return roomObject;
            }
        }
        // Only the counter category makes an object here, and AddDefaultCounter also records it as
        // an undoable change.
        return category == ProductCategory.Category.Counter ? AddDefaultCounter() : null;
    }

    public bool CurrentEditSessionContainsProduct(Product product)
    {
        if (product == null)
        {
            return false;
        }
        foreach (RoomObject roomObject in LiveRoomObjects)
        {
            // Live objects are checked first; the set below also covers products whose objects
            // were deleted after being pushed in a snapshot.
            if (ProductId(roomObject.CurrentRoomObjectSelection) == product.Id)
            {
                return true;
            }
        }
        return sessionProductIds.Contains(product.Id);
    }

    #endregion

    #region Manipulation

    public void HandleRoomObjectMoveRequest(RoomObject roomObject)
    {
        RoomObject target = TopObject(roomObject);
        if (target != null && Room != null)
        {
            // The object moves itself against the room's surfaces as seen through the room
            // objects' camera.
            target.HandleMoveContinue(Room.Surfaces, RoomObjectsCamera);
        }
    }

    /// <summary>
    /// Turns the object about the room's up axis by the finger's horizontal move (pixels).
    /// </summary>
    public void RotateRoomObject(RoomObject roomObject, float deltaX)
    {
        RoomObject target = TopObject(roomObject);
        if (target == null || Room == null)
        {
            return;
        }
        // For example, a 20-pixel drag with a multiplier of 0.5 turns the object by 10; the push
        // out of the surfaces afterwards undoes any wall the turn swung it into.
        target.RotateAboutUp(deltaX * Editor.DefaultCounterSettings.RotationDeltaMultiplier);
        target.MoveToAvoidPenetratingSurfaces(Room.Surfaces);
    }

    /// <summary>
    /// Lifts the object by the finger's vertical move (pixels), turned into scene units at the object's distance from the camera.
    /// </summary>
    public void LiftRoomObject(RoomObject roomObject, float totalMove)
    {
        RoomObject target = TopObject(roomObject);
        Camera camera = RoomObjectsCamera;
        // A zero pixel height would divide by zero in the conversion below.
        if (target == null || Room == null || camera == null || camera.pixelHeight <= 0)
        {
            return;
        }
        float distance = (camera.transform.position - target.GetCentroid()).magnitude;
        // The view is 2·d·tan(fov/2) high at distance d. With fov 60°, d = 3 and 1000 pixels that
        // is 3.464 units, so 0.00346 units per pixel, and a 100-pixel drag lifts by about 0.35
        // units.
        float sceneUnitsPerPixel = 2f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) / camera.pixelHeight;
        // The floor is passed in the local space of the object's parent, the space the lift is
        // worked out in.
        target.HandleLiftRequest(FloorLocalPosition(target.transform.parent), totalMove * sceneUnitsPerPixel, Room.Surfaces);
    }

    /// <summary>
    /// Scales the counter (or its L-shape arm) by a change in cm since the scale gesture started, then refits its parts and base.
    /// </summary>
    public void ScaleCounterByAmount(Vector3 change, Counter target)
    {
        if (target == null)
        {
            return;
        }
        // The change goes to the part given (an L-shape arm, for instance), but the base and the
        // surface check below always act on the top counter.
        target.HandleCounterScaleBy(change);
        Counter top = target.TopCounter;
        if (top == target)
        {
            // Only a top counter has its own scale pushed out to its parts again.
            top.SetScale(top.transform.localScale);
        }
        if (Room != null)
        {
            top.ApplyScaleAndInsetToCounterBase(FloorLocalPosition(top.transform.parent));
            top.MoveToAvoidPenetratingSurfaces(Room.Surfaces);
        }
    }

    public void ToggleCounterBase(bool value)
    {
        // Acts on the selected counter's top; when the selection is not a counter, nothing
        // happens.
        Counter counter = TopObject(CurrentlySelectedRoomObject) as Counter;
        if (counter == null)
        {
            return;
        }
        counter.BaseOn = value;
        if (Room != null)
        {
            counter.ApplyScaleAndInsetToCounterBase(FloorLocalPosition(counter.transform.parent));
        }
    }

    #endregion

    #region Model and undo

    /// <summary>
    /// Replaces the room objects with those of the current project's room view.
    /// </summary>
    public void LoadRoomObjectsFromModel()
    {
        // Cleared first, so with no view or room the scene is left empty rather than with the old
        // objects.
        ClearRoomObjects();
        RoomView view = View;
        if (view == null || Room == null)
        {
            return;
        }
        // Records the units this layout was built at, for HandleRoomDimensionsChanged to compare
        // against later.
        layoutCmPerSceneUnit = view.GetCmToSceneUnit();
        foreach (RoomObjectItem item in view.RoomObjects ?? new List<RoomObjectItem>())
        {
            // Items without a selection or product are skipped, not reported.
            if (item == null || item.RoomObjectSelection == null || item.RoomObjectSelection.Product == null)
            {
                continue;
            }
            // CreateRoomObject places the new object at a default spot and ApplyItem then moves it
            // to its saved place.
            RoomObject roomObject = CreateRoomObject(item.RoomObjectSelection, null);
            if (roomObject != null)
            {
                ApplyItem(roomObject, item);
            }
        }
        SetupLight(view.GetBrightnessCounters(), view.GetColorCounters());
        // Loading starts a fresh history, so the loaded layout is what the first change undoes to.
        InitializeSurfaceHistory();
    }

    /// <summary>
    /// Writes the room objects into the current project's room view and saves the project.
    /// </summary>
    public void SaveRoomObjectsToModel()
    {
        RoomView view = View;
        if (view == null)
        {
            return;
        }
        // Objects without a selection are left out of the saved list (see Snapshot).
        view.RoomObjects = Snapshot();
        Editor.Projects.SaveProject();
    }

    /// <summary>
    /// Starts a new edit history: the room objects as they are now are what the next change is undone to.
    /// </summary>
    public void InitializeSurfaceHistory()
    {
        lastSnapshot = Snapshot();
        sessionProductIds.Clear();
    }

    /// <summary>
    /// Records the change since the last command (or the start of the history) on the project editor's undo stack.
    /// </summary>
    public void PushUndoableCommand()
    {
        List<RoomObjectItem> current = Snapshot();
        foreach (RoomObjectItem item in current)
        {
            // Every product now in the room is remembered for CurrentEditSessionContainsProduct,
            // even after its object is later deleted.
            sessionProductIds.Add(ProductId(item.RoomObjectSelection));
        }
        if (Editor.UndoManager != null)
        {
            // The command undoes to the previous snapshot and redoes to this one.
            Editor.UndoManager.PushUndoableCommand(RoomObjectChangeCommand.Create(this, lastSnapshot, current));
        }
        // Advances even without an undo manager, so the next command's before state stays in step
        // with the scene.
        lastSnapshot = current;
    }

    /// <summary>
    /// Puts the room objects back as the items describe them: objects that are still there are moved back, missing ones
    /// are made again and the others are removed.
    /// </summary>
    public void RestoreRoomObjects(List<RoomObjectItem> items)
    {
        if (Room == null)
        {
            return;
        }
        // The live objects that may be reused; each match is taken out so one object cannot serve
        // two items.
        List<RoomObject> remaining = new List<RoomObject>(LiveRoomObjects);
        List<RoomObject> restored = new List<RoomObject>();
        foreach (RoomObjectItem item in items)
        {
            // An object is reused only when both its Id and its selection match the item; a
            // changed selection makes a fresh object, and the old one is deleted below.
            RoomObject roomObject = remaining.Find(candidate => candidate.Id == item.Id && candidate.CurrentRoomObjectSelection == item.RoomObjectSelection);
            if (roomObject != null)
            {
                remaining.Remove(roomObject);
            }
            else
            {
                // The new object gets a fresh Id until ApplyItem copies the item's Id onto it.
                roomObject = CreateRoomObject(item.RoomObjectSelection, null);
            }
            if (roomObject != null)
            {
                ApplyItem(roomObject, item);
                restored.Add(roomObject);
            }
        }

        foreach (RoomObject roomObject in remaining)
        {
            // Leftovers are deleted through DeleteRoomObject, which also clears the selection if
            // it was one of them.
            DeleteRoomObject(roomObject);
        }
        roomObjects.Clear();
        // The list is rebuilt in item order, holding only the restored objects.
        roomObjects.AddRange(restored);
        // The restored state becomes what the next pushed change undoes to.
        lastSnapshot = items;
    }

    /// <summary>
    /// The room's cm per scene unit changed: furniture takes its size in the new units, and so do counters when counter
    /// sizes follow the room scale (keeping their height above the floor in cm).
    /// </summary>
    public void HandleRoomDimensionsChanged()
    {
        RoomManager room = Room;
        float cmPerSceneUnit = CmPerSceneUnit;
        // With no layout units recorded yet, or units that have not changed, the new value is only
        // recorded.
        if (room == null || layoutCmPerSceneUnit <= 0f || Mathf.Approximately(cmPerSceneUnit, layoutCmPerSceneUnit))
        {
            layoutCmPerSceneUnit = cmPerSceneUnit;
            return;
        }

        // For example, a layout built at 2 cm per unit and now at 4 cm per unit gives a ratio of
        // 0.5: a counter 1 unit above the floor (2 cm) moves to 0.5 units, still 2 cm, and its
        // scale halves.
        float ratio = layoutCmPerSceneUnit / cmPerSceneUnit;
        CounterSettings settings = Editor.DefaultCounterSettings;
        foreach (RoomObject roomObject in LiveRoomObjects)
        {
            Counter counter = roomObject as Counter;
            if (counter == null)
            {
                // Furniture scale is worked out again from the new units rather than multiplied by
                // the ratio.
                roomObject.transform.localScale = Vector3.one * RoomObject.FURNITURE_DESIGN_UNIT_TO_CM / cmPerSceneUnit;
            }
            else if (settings.TakeRoomScaleIntoAccount)
            {
                Vector3 floor = FloorLocalPosition(counter.transform.parent);
                Vector3 localPosition = counter.transform.localPosition;
                localPosition.y = floor.y + (localPosition.y - floor.y) * ratio;
                counter.transform.localPosition = localPosition;
                counter.SetScale(counter.transform.localScale * ratio);
                counter.ApplyScaleAndInsetToCounterBase(floor);
                ResizeCounterTexture(counter);
            }
            // The snap distance is set in cm and converted into the new scene units for every
            // object.
            roomObject.WallSnapDistance = settings.WallSnapDistance / cmPerSceneUnit;
            roomObject.MoveToAvoidPenetratingSurfaces(room.Surfaces);
        }
        layoutCmPerSceneUnit = cmPerSceneUnit;
    }

    #endregion

    #region Look

    /// <summary>
    /// Cuts the room's reflection probe again from the current room image and points the counters' reflections at it.
    /// </summary>
    public void RefreshReflections()
    {
        RoomManager room = Room;
        if (room == null || room.ReflectionProbeHelper == null || View == null)
        {
            return;
        }
        // The probe is sized to the bounds of the room view.
        room.UpdateReflectionProbe(room.GetBounds(View).size);

        ReflectionProbe probe = room.ReflectionProbeHelper.GetComponentInChildren<ReflectionProbe>();
        if (probe == null)
        {
            return;
        }
        foreach (RoomObject roomObject in LiveRoomObjects)
        {
            Counter counter = roomObject as Counter;
            if (counter != null && counter.GetComponent<Renderer>() != null)
            {
                // Only counters with a renderer are pointed at the probe.
                counter.SetReflectionAnchorOverride(probe);
            }
        }
    }

    /// <summary>
    /// Sets the brightness and colour of the lights the room objects are lit by.
    /// </summary>
    public void SetupLight(float brightness, Color color)
    {
        // Inactive lights are included, so they are already set when they are switched on.
        foreach (Light light in GetComponentsInChildren<Light>(true))
        {
            light.intensity = brightness;
            light.color = color;
        }
    }

    public void SetCountersShowing(bool showing)
    {
        if (Room != null && Room.CountersParent != null)
        {
            // Hides or shows every counter at once through their common parent.
            Room.CountersParent.gameObject.SetActive(showing);
        }
    }

    public void SetFurnitureShowing(bool showing)
    {
        if (Room != null && Room.FurnitureParent != null)
        {
            Room.FurnitureParent.gameObject.SetActive(showing);
        }
    }

    #endregion

    #region Helpers

    private RoomObject CreateRoomObject(RoomObjectSelection roomObjectSelection, RoomObject replace)
    {
        RoomManager room = Room;
        if (room == null || roomObjectSelection == null || roomObjectSelection.Product == null)
        {
            return null;
        }
        // A replaced object that is not a counter reaches CreateCounter as null, so the counter is
        // placed as a new one.
        if (roomObjectSelection.Product.CategoryAsEnum() == ProductCategory.Category.Counter)
        {
            return CreateCounter(roomObjectSelection, replace as Counter, room);
        }

        GameObject prefab = Editor.Settings.DefaultRoomObjectPrefab;
        // A missing prefab, or a prefab without a RoomObject component, both count as a load
        // failure.
        RoomObject roomObject = prefab != null ? Instantiate(prefab, room.FurnitureParent).GetComponent<RoomObject>() : null;
        if (roomObject == null)
        {
            if (OnProductLoadFailure != null)
            {
                OnProductLoadFailure(roomObjectSelection.Product);
            }
            return null;
        }

        // Every new object gets a fresh Id; ApplyItem may overwrite it with a saved one.
        roomObject.Id = ModelExtensions.NewGuid();
        roomObject.transform.localScale = Vector3.one * RoomObject.FURNITURE_DESIGN_UNIT_TO_CM / CmPerSceneUnit;
        // A replacement takes the old object's local position and rotation; otherwise the new
        // object is placed in front of the camera.
        if (replace != null)
        {
            roomObject.transform.localPosition = replace.transform.localPosition;
            roomObject.transform.localRotation = replace.transform.localRotation;
        }
        else
        {
            PlaceNewObject(roomObject, roomObjectSelection.Product.CategoryAsEnum(), room);
        }
        roomObject.CurrentRoomObjectSelection = roomObjectSelection;
        // The object is pushed out of any room surface it was put into.
        roomObject.MoveToAvoidPenetratingSurfaces(room.Surfaces);
        roomObjects.Add(roomObject);
        return roomObject;
    }

    private Counter CreateCounter(RoomObjectSelection roomObjectSelection, Counter source, RoomManager room)
    {
        CounterSettings settings = Editor.DefaultCounterSettings;
        // A selection without geometry becomes a rectangular counter.
        CounterConstants.CounterType type = roomObjectSelection.GeometryDefinition != null
            ? roomObjectSelection.GeometryDefinition.AsCounterType()
            : CounterConstants.CounterType.RECTANGULAR;
        GameObject prefab = CounterPrefab(type, settings);
        if (prefab == null)
        {
            if (OnProductLoadFailure != null)
            {
                OnProductLoadFailure(roomObjectSelection.Product);
            }
            return null;
        }

        Transform parent = room.CountersParent;
        Vector3 floor = FloorLocalPosition(parent);
        Counter counter = Singleton<CounterFactory>.Instance.CreateNewCounterFromPrefab(prefab, parent, RoomObjectsCamera,
            room.Surfaces[SurfaceManager.SurfaceType.FLOOR].gameObject, floor, room, new Vector2(), false, source != null ? source.TopCounter : null);
        counter.Type = type;
        counter.Id = ModelExtensions.NewGuid();
        counter.WallSnapDistance = settings.WallSnapDistance / CmPerSceneUnit;
        // Only a counter that replaces nothing gets the default base setting.
        if (source == null)
        {
            counter.BaseOn = settings.NewCounterBaseOn;
        }
        counter.CurrentRoomObjectSelection = roomObjectSelection;
        counter.MoveToAvoidPenetratingSurfaces(room.Surfaces);
        counter.ApplyScaleAndInsetToCounterBase(floor);
        ApplyCounterMaterial(counter, roomObjectSelection);
        // The counter joins the list before its material arrives, since the material callback may
        // come later.
        roomObjects.Add(counter);
        return counter;
    }

    private void ApplyCounterMaterial(Counter counter, RoomObjectSelection roomObjectSelection)
    {
        Editor.TreatmentApplicationCache.MaterialForRoomObjectSelection(roomObjectSelection, material =>
        {
            // The counter may have been destroyed before the material arrived; Unity's equality
            // then reports null.
            if (counter == null)
            {
                return;
            }
            if (material == null)
            {
                if (OnProductLoadFailure != null)
                {
                    OnProductLoadFailure(roomObjectSelection.Product);
                }
                return;
            }
            if (counter.GetComponent<Renderer>() == null)
            {
                return;
            }
            counter.Material = material;
            // Glossiness is taken from the material when it has that property, else 0.
            counter.SetTexture(material.mainTexture as Texture2D, material.HasProperty("_Glossiness") ? material.GetFloat("_Glossiness") : 0f);
        });
    }

    /// <summary>
    /// A new object goes on the floor in front of the camera; wall art on the back wall above that spot, facing into the room.
    /// </summary>
    private void PlaceNewObject(RoomObject roomObject, ProductCategory.Category category, RoomManager room)
    {
        // The spot on the floor is at the configured distance from the camera.
        Vector3 spot = room.FindGoodSpotOnFloorForThingie(Editor.DefaultCounterSettings.DistanceFromCameraForInitialAdd);
        SurfaceManager backWall;
        // Wall art goes on the floor when the room has no back wall.
        if (category == ProductCategory.Category.Wallart && room.Surfaces.TryGetValue(SurfaceManager.SurfaceType.BACKWALL, out backWall))
        {
            Vector3 up = room.Surfaces[SurfaceManager.SurfaceType.FLOOR].transform.up;
            Plane wall = new Plane(backWall.transform.up, backWall.transform.position);
            Vector3 above = spot + up * (WALL_ART_HEIGHT_IN_CM / CmPerSceneUnit);
            // The spot is raised by 150 cm (1.5 units at 100 cm per unit) and then moved along the
            // wall's normal by the distance to the wall plane.
            roomObject.transform.position = above - wall.normal * UserMovableObject.DistanceToPlane(wall, above);
            roomObject.transform.rotation = UserMovableObject.FacingRotation(backWall.transform.up, up);
        }
        else
        {
            roomObject.transform.position = spot;
        }
    }

    private RoomObject AddDefaultCounter()
    {
        RoomObjectDefinition definition = Singleton<GenieDataLibrary>.Instance.DefaultCounterRoomObjectDefinition;
        if (definition == null)
        {
            return null;
        }
        List<GeometryDefinition> variations = definition.GetVariations();
        // A rectangular variation is preferred, then the first variation, then the library's first
        // default geometry.
        GeometryDefinition geometry = variations.Find(variation => variation.AsCounterType() == CounterConstants.CounterType.RECTANGULAR);
        if (geometry == null)
        {
            geometry = variations.Count > 0 ? variations[0] : Singleton<GenieDataLibrary>.Instance.DefaultCounterGeometryDefinitions[0];
        }

        RoomObjectSelection selection = new RoomObjectSelection
        {
            Product = definition,
            GeometryDefinition = geometry,
            SubstanceConfigId = definition.SubstanceConfigIds != null && definition.SubstanceConfigIds.Count > 0 ? definition.SubstanceConfigIds[0] : null
        };
        selection.Id = selection.GenerateId();

        RoomObject counter = CreateRoomObject(selection, null);
        if (counter != null)
        {
            // Adding the default counter is recorded as an undoable change.
            PushUndoableCommand();
        }
        return counter;
    }

    /// <summary>
    /// Places the object as the item says; a counter also gets its base, its parts' places and its base and texture refitted.
    /// </summary>
    private void ApplyItem(RoomObject roomObject, RoomObjectItem item)
    {
        // Without a saved Id, the object keeps the fresh one from CreateRoomObject.
        if (item.Id != null)
        {
            roomObject.Id = item.Id;
        }
        if (item.Transform != null)
        {
            item.Transform.ApplyToTransform(roomObject.transform);
        }

        Counter counter = roomObject as Counter;
        if (counter == null)
        {
            return;
        }
        // The scale just read from the item is pushed out to the counter's parts.
        counter.SetScale(counter.transform.localScale);
        if (item.OptionalItemsVisible.HasValue)
        {
            counter.BaseOn = item.OptionalItemsVisible.Value;
        }
        CompositeCounter composite = counter as CompositeCounter;
        if (composite != null && item.Children != null)
        {
            // Children are matched to sub-counters by position, up to the shorter of the two
            // lists.
            for (int i = 0; i < item.Children.Count && i < composite.SubCounters.Count; i++)
            {
                if (item.Children[i] != null && item.Children[i].Transform != null)
                {
                    item.Children[i].Transform.ApplyToTransform(composite.SubCounters[i].transform);
                }
            }
        }
        counter.ApplyScaleAndInsetToCounterBase(FloorLocalPosition(counter.transform.parent));
        ResizeCounterTexture(counter);
    }

    private static void ResizeCounterTexture(Counter counter)
    {
        RoomObjectDefinition definition = counter.CurrentRoomObjectSelection != null ? counter.CurrentRoomObjectSelection.RoomObjectDefinition() : null;
        // Only counters whose definition has a texture, and which have a renderer, get their
        // texture resized.
        if (definition != null && definition.Texture != null && counter.GetComponent<Renderer>() != null)
        {
            counter.ResizeCounterTexture();
        }
    }

    private List<RoomObjectItem> Snapshot()
    {
        List<RoomObjectItem> items = new List<RoomObjectItem>();
        foreach (RoomObject roomObject in LiveRoomObjects)
        {
            // Objects without a selection are neither saved nor undone.
            if (roomObject.CurrentRoomObjectSelection == null)
            {
                continue;
            }
            RoomObjectItem item = roomObject.RoomObjectItem;
            // The item's Id is taken from the object, which is what RestoreRoomObjects matches on.
            item.Id = roomObject.Id;
            items.Add(item);
        }
        return items;
    }

    private void ClearRoomObjects()
    {
        // Cleared first, so listeners hear null before the objects go.
        CurrentlySelectedRoomObject = null;
        foreach (RoomObject roomObject in LiveRoomObjects)
        {
            roomObject.gameObject.SetActive(false);
            Destroy(roomObject.gameObject);
        }
        roomObjects.Clear();
    }

    private Vector3 FloorLocalPosition(Transform parent)
    {
        Vector3 floor = Room.Surfaces[SurfaceManager.SurfaceType.FLOOR].transform.position;
        // The floor's world position goes into the parent's local space, or stays in world space
        // when there is no parent.
        return parent != null ? parent.InverseTransformPoint(floor) : floor;
    }

    private static GameObject CounterPrefab(CounterConstants.CounterType type, CounterSettings settings)
    {
        switch (type)
        {
            case CounterConstants.CounterType.ROUNDEDGE:
                return settings.RoundEdgeCounterPrefab;
            case CounterConstants.CounterType.WATERFALL:
                return settings.WaterfallCounterPrefab;
            case CounterConstants.CounterType.LSHAPE:
                return settings.LShapeCounterPrefab;
            // Rectangular and any other type use the rectangular prefab.
            default:
                return settings.RectangularCounterPrefab;
        }
    }

    private static RoomObject TopObject(RoomObject roomObject)
    {
        Counter counter = roomObject as Counter;
        // A counter part stands for its top counter; other objects stand for themselves.
        return counter != null ? counter.TopCounter : roomObject;
    }

    private static bool IsOfCategory(RoomObject roomObject, ProductCategory.Category category)
    {
        string productId = ProductId(roomObject.CurrentRoomObjectSelection);
        if (productId == null)
        {
            return false;
        }
        ProductCategory.Category objectCategory = roomObject.CurrentRoomObjectSelection.Product.CategoryAsEnum();
        // Furniture stands for every category except counters.
        if (category == ProductCategory.Category.Furniture)
        {
            return objectCategory != ProductCategory.Category.Counter;
        }
        return objectCategory == category;
    }

    private static string ProductId(RoomObjectSelection roomObjectSelection)
    {
        // Null when the selection or its product is missing.
        return roomObjectSelection != null && roomObjectSelection.Product != null ? roomObjectSelection.Product.Id : null;
    }

    #endregion
}
