using System;
using System.Collections.Generic;
using UnityEngine;
using TouchScript;

/// <summary>
/// An object the user can pick up and move about the room: along the floor or onto a wall, following the finger through the camera.
/// Its penetration detectors (points on its box) are kept inside the room: every room surface faces into the room (its up vector),
/// so a detector behind a surface's plane is outside the room, and the correction vector pushes it back in.
/// </summary>
public class UserMovableObject : MonoBehaviour
{
    private const float PENETRATION_EPSILON = 0.0001f;
    private const float INSIDE_ROOM_TOLERANCE = 0.01f;
    private const int MAX_CORRECTION_STEPS = 4;

    private static readonly SurfaceManager.SurfaceType[] Walls =
    {
        SurfaceManager.SurfaceType.BACKWALL, SurfaceManager.SurfaceType.LEFTWALL, SurfaceManager.SurfaceType.RIGHTWALL
    };

    /// <summary>
    /// Distance (scene units) within which an object moved on the floor is pulled flush against a wall; 0 for none.
    /// </summary>
    public float WallSnapDistance;

    [SerializeField]
    private List<Transform> penetrationDetectors = new List<Transform>();

    public event Action MovedFirstTime;

    private bool selected;
    private bool isMoving;
    private bool hasMoved;
    private Vector3 grabOffset;

    public virtual bool Selected
    {
        get { return selected; }
        set { selected = value; }
    }

    /// <summary>
    /// The points that must stay inside the room. When the prefab gives none, they are made at the corners of the object's box:
    /// the RoomObjectDummy of a room object, else the object's own unit box.
    /// </summary>
    public List<Transform> PenetrationDetectors
    {
        get
        {
            penetrationDetectors.RemoveAll(detector => detector == null);
            if (penetrationDetectors.Count == 0)
            {
                RoomObject roomObject = this as RoomObject;
                Transform box = roomObject != null && roomObject.RoomObjectDummy != null ? roomObject.RoomObjectDummy.transform : transform;
                for (int i = 0; i < 8; i++)
                {
                    GameObject detector = new GameObject("PenetrationDetector" + i);
                    detector.transform.SetParent(box, false);
                    detector.transform.localPosition = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                    penetrationDetectors.Add(detector.transform);
                }
            }
            return penetrationDetectors;
        }
    }

    #region Overridables

    protected virtual void OnRotationChanged()
    {
    }

    protected virtual void SetFloatingIconsActive(bool value)
    {
    }

    public virtual void SetSemiTransparent(float alpha)
    {
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            foreach (Material material in renderer.materials)
            {
                material.SetSemiTransparent(alpha);
            }
        }
    }

    /// <summary>
    /// Names of the surfaces the object may be placed on ("floor", "wall", or a surface type's name).
    /// </summary>
    internal virtual List<string> GetSurfaceConstraints()
    {
        return new List<string> { "floor" };
    }

    public virtual void SetScale(Vector3 newLocalScale)
    {
        transform.localScale = newLocalScale;
    }

    /// <summary>
    /// Moves the object up (or down) by deltaLift scene units, without going below the floor or out of the room.
    /// Returns true when the object moved.
    /// </summary>
    public virtual bool HandleLiftRequest(Vector3 floorLocalPosition, float deltaLift, Dictionary<SurfaceManager.SurfaceType, SurfaceManager> surfaces)
    {
        Vector3 up = RoomUp(surfaces);
        Vector3 before = transform.position;
        transform.position += up * deltaLift;

        Vector3 correction;
        if (IsPenetratingSurfaces(surfaces, out correction))
        {
            transform.position += Vector3.Project(correction, up);
        }

        if (transform.localPosition.y < floorLocalPosition.y)
        {
            Vector3 localPosition = transform.localPosition;
            localPosition.y = floorLocalPosition.y;
            transform.localPosition = localPosition;
        }

        return (transform.position - before).sqrMagnitude > PENETRATION_EPSILON * PENETRATION_EPSILON;
    }

    public virtual bool IsPenetratingSurfaces(Dictionary<SurfaceManager.SurfaceType, SurfaceManager> surfaces, out Vector3 correctionVector)
    {
        correctionVector = GetPenetrationVector(surfaces);
        return correctionVector.magnitude > PENETRATION_EPSILON;
    }

    public virtual Vector3 GetShortestDistanceToSurface(SurfaceManager surface)
    {
        return CalculateShortestDistanceToSurface(surface);
    }

    #endregion

    #region Moving

    /// <summary>
    /// Starts a move. With a camera, only when the screen position hits the object (the grab point is kept under the finger);
    /// without one, the move starts at once and the object will follow the finger.
    /// </summary>
    public bool HandleMoveStart(Vector3 screenPosition, Camera camera)
    {
        if (!gameObject.activeInHierarchy && camera != null)
        {
            return false;
        }

        grabOffset = Vector3.zero;
        if (camera != null)
        {
            Ray ray = camera.ScreenPointToRay(screenPosition);
            bool hit = false;
            foreach (RaycastHit raycastHit in Physics.RaycastAll(ray))
            {
                if (IsPartOfThis(raycastHit.transform))
                {
                    hit = true;
                    break;
                }
            }
            if (!hit)
            {
                return false;
            }

            Plane grabPlane = new Plane(transform.up, transform.position);
            float enter;
            if (grabPlane.Raycast(ray, out enter))
            {
                grabOffset = transform.position - ray.GetPoint(enter);
            }
        }

        isMoving = true;
        SetFloatingIconsActive(false);
        return true;
    }

    /// <summary>
    /// Moves the object to where the finger (or mouse) now points: along the floor at its height, or onto a wall it may hang on.
    /// Returns true while a move is in progress.
    /// </summary>
    public bool HandleMoveContinue(Dictionary<SurfaceManager.SurfaceType, SurfaceManager> surfaces, Camera camera)
    {
        if (!isMoving)
        {
            return false;
        }
        if (camera == null || surfaces == null)
        {
            return true;
        }

        Ray ray = camera.ScreenPointToRay(CurrentScreenPosition());
        Vector3 up = RoomUp(surfaces);
        List<SurfaceManager.SurfaceType> allowed = AllowedSurfaces();

        SurfaceManager target = null;
        Vector3 targetPoint = Vector3.zero;
        float nearest = float.MaxValue;
        foreach (SurfaceManager.SurfaceType type in allowed)
        {
            SurfaceManager surface;
            if (!surfaces.TryGetValue(type, out surface) || surface == null)
            {
                continue;
            }

            Plane plane = type == SurfaceManager.SurfaceType.FLOOR ? new Plane(up, transform.position - grabOffset) : SurfacePlane(surface);
            float enter;
            if (plane.Raycast(ray, out enter) && enter < nearest && IsInsideRoom(ray.GetPoint(enter), surfaces, surface))
            {
                nearest = enter;
                target = surface;
                targetPoint = ray.GetPoint(enter);
            }
        }

        if (target == null)
        {
            return true;
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        if (target.surfaceType == SurfaceManager.SurfaceType.FLOOR)
        {
            transform.position = targetPoint + grabOffset;
            SnapToWalls(surfaces);
        }
        else
        {
            transform.rotation = FacingRotation(target.transform.up, up);
            transform.position = targetPoint;
            OnRotationChanged();
        }

        MoveToAvoidPenetratingSurfaces(surfaces);

        if (!hasMoved)
        {
            hasMoved = true;
            if (MovedFirstTime != null)
            {
                MovedFirstTime();
            }
        }
        return true;
    }

    public bool HandleMoveComplete()
    {
        if (!isMoving)
        {
            return false;
        }
        isMoving = false;
        SetFloatingIconsActive(true);
        return true;
    }

    /// <summary>
    /// Turns the object about the room's up axis.
    /// </summary>
    public void RotateAboutUp(float degrees)
    {
        transform.Rotate(Vector3.up, degrees);
        OnRotationChanged();
    }

    #endregion

    #region Penetration

    public void MoveToAvoidPenetratingSurfaces(Dictionary<SurfaceManager.SurfaceType, SurfaceManager> surfaces)
    {
        Vector3 correction;
        for (int i = 0; i < MAX_CORRECTION_STEPS && IsPenetratingSurfaces(surfaces, out correction); i++)
        {
            transform.position += correction;
        }
    }

    /// <summary>
    /// The move that brings every penetration detector back in front of every surface.
    /// </summary>
    public Vector3 GetPenetrationVector(Dictionary<SurfaceManager.SurfaceType, SurfaceManager> surfaces)
    {
        Vector3 correction = Vector3.zero;
        if (surfaces == null)
        {
            return correction;
        }

        foreach (KeyValuePair<SurfaceManager.SurfaceType, SurfaceManager> pair in surfaces)
        {
            if (pair.Value == null)
            {
                continue;
            }
            Plane plane = SurfacePlane(pair.Value);
            float deepest = 0f;
            foreach (Transform detector in PenetrationDetectors)
            {
                deepest = Mathf.Min(deepest, DistanceToPlane(plane, detector.position));
            }
            correction -= plane.normal * deepest;
        }
        return correction;
    }

    /// <summary>
    /// The vector from the object's nearest detector to the surface's plane.
    /// </summary>
    public Vector3 CalculateShortestDistanceToSurface(SurfaceManager surface)
    {
        Plane plane = SurfacePlane(surface);
        float nearest = float.MaxValue;
        foreach (Transform detector in PenetrationDetectors)
        {
            nearest = Mathf.Min(nearest, DistanceToPlane(plane, detector.position));
        }
        return -plane.normal * nearest;
    }

    public Vector3 GetCentroid()
    {
        Vector3 sum = Vector3.zero;
        List<Transform> detectors = PenetrationDetectors;
        foreach (Transform detector in detectors)
        {
            sum += detector.position;
        }
        return sum / detectors.Count;
    }

    /// <summary>
    /// Keeps the object's detectors rendering alongside its loaded content (same layer), so the object stays visible and hit-testable.
    /// </summary>
    public void AddStayVisibleMarkers()
    {
        foreach (Transform detector in PenetrationDetectors)
        {
            detector.gameObject.layer = gameObject.layer;
        }
    }

    #endregion

    #region Helpers

    private void SnapToWalls(Dictionary<SurfaceManager.SurfaceType, SurfaceManager> surfaces)
    {
        if (WallSnapDistance <= 0f)
        {
            return;
        }
        foreach (SurfaceManager.SurfaceType type in Walls)
        {
            SurfaceManager wall;
            if (surfaces.TryGetValue(type, out wall) && wall != null)
            {
                Vector3 toWall = GetShortestDistanceToSurface(wall);
                if (toWall.magnitude < WallSnapDistance)
                {
                    transform.position += toWall;
                }
            }
        }
    }

    private List<SurfaceManager.SurfaceType> AllowedSurfaces()
    {
        List<SurfaceManager.SurfaceType> allowed = new List<SurfaceManager.SurfaceType>();
        // Counters stand on the floor: their definitions carry no surface constraint.
        List<string> constraints = this is Counter ? null : GetSurfaceConstraints();
        foreach (string constraint in constraints ?? new List<string>())
        {
            string name = constraint.Replace(" ", string.Empty).Replace("_", string.Empty).ToUpperInvariant();
            if (name == "WALL" || name == "WALLS")
            {
                allowed.AddRange(Walls);
                continue;
            }
            foreach (SurfaceManager.SurfaceType type in Enum.GetValues(typeof(SurfaceManager.SurfaceType)))
            {
                if (type.ToString() == name || type.ToString() == name + "WALL")
                {
                    allowed.Add(type);
                }
            }
        }
        if (allowed.Count == 0)
        {
            allowed.Add(SurfaceManager.SurfaceType.FLOOR);
        }
        return allowed;
    }

    private static bool IsInsideRoom(Vector3 point, Dictionary<SurfaceManager.SurfaceType, SurfaceManager> surfaces, SurfaceManager except)
    {
        foreach (SurfaceManager surface in surfaces.Values)
        {
            if (surface != null && surface != except && DistanceToPlane(SurfacePlane(surface), point) < -INSIDE_ROOM_TOLERANCE)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The rotation that turns the object's forward to the given direction, with its up as close to the given up as it can be.
    /// </summary>
    internal static Quaternion FacingRotation(Vector3 forward, Vector3 up)
    {
        Quaternion turn = Quaternion.FromToRotation(Vector3.forward, forward);
        Vector3 turnedUp = turn * Vector3.up;
        Vector3 wantedUp = up - Vector3.Project(up, forward);
        float angle = Vector3.Angle(turnedUp, wantedUp);
        if (Vector3.Dot(Vector3.Cross(turnedUp, wantedUp), forward) < 0f)
        {
            angle = -angle;
        }
        return Quaternion.AngleAxis(angle, forward) * turn;
    }

    /// <summary>
    /// Signed distance of a point in front of (positive) or behind (negative) the plane.
    /// </summary>
    internal static float DistanceToPlane(Plane plane, Vector3 point)
    {
        return Vector3.Dot(plane.normal, point) + plane.distance;
    }

    private bool IsPartOfThis(Transform hit)
    {
        for (Transform t = hit; t != null; t = t.parent)
        {
            if (t == transform)
            {
                return true;
            }
        }
        return false;
    }

    private static Plane SurfacePlane(SurfaceManager surface)
    {
        return new Plane(surface.transform.up, surface.transform.position);
    }

    private Vector3 RoomUp(Dictionary<SurfaceManager.SurfaceType, SurfaceManager> surfaces)
    {
        SurfaceManager floor;
        if (surfaces != null && surfaces.TryGetValue(SurfaceManager.SurfaceType.FLOOR, out floor) && floor != null)
        {
            return floor.transform.up;
        }
        return transform.parent != null ? transform.parent.up : Vector3.up;
    }

    private static Vector2 CurrentScreenPosition()
    {
        if (TouchManager.Instance.NumberOfTouches > 0)
        {
            return TouchManager.Instance.ActiveTouches[0].Position;
        }
        return Input.mousePosition;
    }

    #endregion
}
