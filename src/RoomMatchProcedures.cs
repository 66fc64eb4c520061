/*
 * Adjusts a 3D room model until one of its edges, projected into the photo, lines up with a target
 * image segment. Each modifier changes the room on every call: camera yaw, rotation about a corner
 * edge, or moving two surfaces onto a picked point. The yaw and rotate modifiers ask their
 * terminator how the match changed. Terminators score the match in PreModify before a change and
 * in Check after it, and both project the proxy edge into the shared proxySegment. Modify turns a
 * Done or Worse verdict into a stop signal for the calling procedure.
 */
using OpenCVForUnity;
using System;
using UnityEngine;

/// <summary>
/// Base type for the operation of matching a modifier to a surface
/// All type checks done! -- concrete implementator has to guarantee type safety conditions
/// </summary>
public abstract class AbstractRoomBoxModifier
{
    /// <summary>
    /// Also read by subclasses; RoomEdgeRotateModifier casts it to
    /// AngleMinimizeTerminationCondition.
    /// </summary>
    protected AbstractRoomBoxOperationTerminator condition;

    public AbstractRoomBoxModifier(AbstractRoomBoxOperationTerminator condition)
    {
        this.condition = condition;
    }

    public AbstractRoomBoxOperationTerminator Condition
    {
        get
        {
            return condition;
        }
    }

    /// <summary>
    /// Returns true, meaning stop, for Done or Worse; Better and Unknown return false, so the
    /// caller keeps iterating.
    /// </summary>
    public bool Modify(RoomManager room)
    {
        AbstractRoomBoxOperationTerminator.TerminationCheckResult res = RunModifyOperation(room);
        if(res == AbstractRoomBoxOperationTerminator.TerminationCheckResult.Done || res == AbstractRoomBoxOperationTerminator.TerminationCheckResult.Worse)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Implementations change the room once and return a verdict, usually the terminator's Check
    /// result.
    /// </summary>
    protected abstract AbstractRoomBoxOperationTerminator.TerminationCheckResult RunModifyOperation(RoomManager room);
}

/// <summary>
/// Base class for the a termination condition. Used to inform the procedure on which to apply to the match.
/// </summary>
public abstract class AbstractRoomBoxOperationTerminator
{
    /// <summary>
    /// Records the baseline score before the room changes; Check compares against it, so the two
    /// calls must bracket each change.
    /// </summary>
    public abstract void PreModify();

    public enum TerminationCheckResult {Better, Worse, Done, Unknown};

    public abstract TerminationCheckResult Check();

    // decorate derived representation here
    public virtual string StringStatus()
    {
        return "Unknown";
    }

    protected ImageSeam target;
    protected RoomSeamProxy proxy;
    protected Vector2 imageSize;
    /// <summary>
    /// Starts as a zero-length segment labelled with the proxy edge's code, or "null" when there is
    /// no proxy; each projection call receives it by ref and may update or replace it.
    /// </summary>
    protected LineSegment proxySegment;

    public AbstractRoomBoxOperationTerminator(ImageSeam target, RoomSeamProxy proxy, Vector2 imageSize)
    {
        this.target = target;
        this.proxy = proxy;
        this.imageSize = imageSize;

        string check = "null";
        if (proxy != null)
        {
            check = proxy.GetEdge().edgeType.Code.ToString();
        }
        proxySegment = new LineSegment(new OpenCVForUnity.Point(0, 0), new OpenCVForUnity.Point(0, 0), "Proxy:" + check);
    }

    public ImageSeam Target
    {
        get
        {
            return target;
        }
    }

    public LineSegment ProxySegment
    {
        get
        {
            return proxySegment;
        }
    }
}

/// <summary>
/// Termination condition that minimizes the angle between the proxy segment and the target segment
/// </summary>
public class AngleMinimizeTerminationCondition : AbstractRoomBoxOperationTerminator
{
    /// <summary>
    /// Scores from PreModify and Check, exposed for StringStatus and for the probe comparison in
    /// RoomEdgeRotateModifier.
    /// </summary>
    private float lastDelta;
    private float thisDelta;
    private int smallestIndex = -1;

    public AngleMinimizeTerminationCondition(ImageSeam target, RoomSeamProxy proxy, Vector2 imageSize) 
        : base(target, proxy, imageSize)
    {
        lastDelta = thisDelta = 0;
    }
    public float LastDelta
    {
        get
        {
            return lastDelta;
        }
    }

    public float ThisDelta
    {
        get
        {
            return thisDelta;
        }
    }

    /// <summary>
    /// If the proxy cannot be projected, the baseline becomes 0, so any later thisDelta above the
    /// Done threshold reads as Worse.
    /// </summary>
    public override void PreModify()
    {
        if(proxy.EdgeToImageSpaceSegment(ref proxySegment, imageSize))
        {
            lastDelta = Difference();
        }
        else
        {
            lastDelta = 0.0f;
        }
    }

    public override TerminationCheckResult Check()
    {
        // A projected segment lying wholly beyond one image border scores 0 and so ends as Done.
        // For example, with width 640, x values -5 and -30 score 0, while -5 and 20 still measure
        // the angle. A failed projection also scores 0.
        if (proxy.EdgeToImageSpaceSegment(ref proxySegment, imageSize))
        {
            if
            (
                (proxySegment.Pt1.x < 0 && proxySegment.Pt2.x < 0) ||
                (proxySegment.Pt1.x > imageSize.x && proxySegment.Pt2.x > imageSize.x) ||
                (proxySegment.Pt1.y < 0 && proxySegment.Pt2.y < 0) ||
                (proxySegment.Pt1.y > imageSize.y && proxySegment.Pt2.y > imageSize.y)
            )
            {
                thisDelta = 0.0f;
            }
            else
            {
                thisDelta = Difference();
            }
        }
        else
        {
            thisDelta = 0.0f;
        }

        // Equal scores count as Better; only a strict increase over lastDelta is Worse.
        if(thisDelta <= 0.0001f)
        {
            return TerminationCheckResult.Done;
        }

        if(lastDelta < thisDelta)
        {
            return TerminationCheckResult.Worse;
        }
        return TerminationCheckResult.Better;
    }

    public override string StringStatus()
    {
        float delta = lastDelta - thisDelta;
        return "Last: " + lastDelta.ToString() + " This: " + thisDelta.ToString() + " Difference: " + delta.ToString();
    }

    protected float Difference()
    {
        // smallestIndex persists between calls and is passed by ref, so AngleBetweenDbg can read
        // or update it.
        float angle = LineSegment.AngleBetweenDbg(proxySegment, target.Segment, ref smallestIndex);
        return angle;
    }
}

/// <summary>
/// Terminates when the end points of the segment are close
/// </summary>
public class EndPointDistanceMinimizeTerminationCondition : AbstractRoomBoxOperationTerminator
{
    private float lastDelta;
    private float thisDelta;

    public EndPointDistanceMinimizeTerminationCondition(ImageSeam target, RoomSeamProxy proxy, Vector2 imageSize)
        : base(target, proxy, imageSize)
    {
        lastDelta = thisDelta = 0;
    }

    public float LastDelta
    {
        get
        {
            return lastDelta;
        }
    }

    public float ThisDelta
    {
        get
        {
            return thisDelta;
        }
    }

    public override void PreModify()
    {
        if (proxy.EdgeToImageSpaceSegment(ref proxySegment, imageSize))
        {
            lastDelta = Difference();
        }
        else
        {
            lastDelta = 0.0f;
        }
    }

    public override TerminationCheckResult Check()
    {
        if (proxy.EdgeToImageSpaceSegment(ref proxySegment, imageSize))
        {
            if
            (
                (proxySegment.Pt1.x < 0 && proxySegment.Pt2.x < 0) ||
                (proxySegment.Pt1.x > imageSize.x && proxySegment.Pt2.x > imageSize.x) ||
                (proxySegment.Pt1.y < 0 && proxySegment.Pt2.y < 0) ||
                (proxySegment.Pt1.y > imageSize.y && proxySegment.Pt2.y > imageSize.y)
            )
            {
                thisDelta = 0.0f;
            }
            else
            {
                thisDelta = Difference();
            }
        }
        else
        {
            thisDelta = 0.0f;
        }

        // Uses a Done threshold of 0.00001, ten times tighter than the angle and point conditions.
        if (thisDelta <= 0.00001f)
        {
            return TerminationCheckResult.Done;
        }

        if (lastDelta < thisDelta)
        {
            return TerminationCheckResult.Worse;
        }
        return TerminationCheckResult.Better;
    }

    public override string StringStatus()
    {
        float delta = lastDelta - thisDelta;
        return "Last: " + lastDelta.ToString() + " This: " + thisDelta.ToString() + " Difference: " + delta.ToString();
    }

    protected float Difference()
    {
        // Pairs endpoints by order, not by nearness: proxy (0,0)-(10,0) against target
        // (0,3)-(10,4) scores (3+4)/2 = 3.5, but against the same target stored as (10,4)-(0,3) it
        // scores about (10.77+10.44)/2 = 10.6.
        double p1Dist = proxySegment.Pt1.minus(target.Segment.Pt1).magnitude();
        double p2Dist = proxySegment.Pt2.minus(target.Segment.Pt2).magnitude();
        return (float)(p1Dist + p2Dist) / 2;
    }
}

/// <summary>
/// Condition that always reports the operation as done
/// </summary>
public class NullRoomOperationCondition : AbstractRoomBoxOperationTerminator
{
    /// <summary>
    /// Passes no target or proxy and a zero image size; PreModify and Check never touch them, and
    /// Check's constant Done stops a modifier that returns the verdict after one change.
    /// </summary>
    public NullRoomOperationCondition()
        : base(null, null, new Vector2())
    {
    }

    public override void PreModify()
    {
    }

    public override TerminationCheckResult Check()
    {
        return TerminationCheckResult.Done;
    }

    public override string StringStatus()
    {
        return "Null Condition";
    }
}

/// <summary>
/// Terminates when the endpoint on the lerped (proxy) segment intersects the image set
/// </summary>
public class PointIntersectTerminationCondition : AbstractRoomBoxOperationTerminator
{
    /// <summary>
    /// Which target endpoint to aim at, and the axis along which the gap to it is measured.
    /// </summary>
    private PhotoMatchEnums.PointSelector targetPointSelector;
    private PhotoMatchEnums.Dimension significantDimension;
    private float lastDelta;
    private float thisDelta;

    public PointIntersectTerminationCondition(ImageSeam target, RoomSeamProxy proxy, Vector2 imageSize,
        PhotoMatchEnums.PointSelector targetPointSelector, PhotoMatchEnums.Dimension significantDimension)
        : base(target, proxy, imageSize)
    {
        lastDelta = thisDelta = 0;
        this.targetPointSelector = targetPointSelector;
        this.significantDimension = significantDimension;
    }
    
    public float LastDelta
    {
        get
        {
            return lastDelta;
        }
    }

    public float ThisDelta
    {
        get
        {
            return thisDelta;
        }
    }

    public override void PreModify()
    {
        if (proxy.EdgeToImageSpaceSegment(ref proxySegment, imageSize))
        {
            lastDelta = Difference();
        }
        else
        {
            lastDelta = 0.0f;
        }
    }

    /// <summary>
    /// Unlike the angle and distance conditions, there is no off-image test; only a failed
    /// projection forces a score of 0.
    /// </summary>
    public override TerminationCheckResult Check()
    {
        if (proxy.EdgeToImageSpaceSegment(ref proxySegment, imageSize))
        {
            thisDelta = Difference();
        }
        else
        {
            thisDelta = 0.0f;
        }

        if (thisDelta <= 0.0001f)
        {
            return TerminationCheckResult.Done;
        }

        if (lastDelta < thisDelta)
        {
            return TerminationCheckResult.Worse;
        }
        return TerminationCheckResult.Better;
    }

    public override string StringStatus()
    {
        float delta = lastDelta - thisDelta;
        return "Last: " + lastDelta.ToString() + " This: " + thisDelta.ToString() + " Difference: " + delta.ToString();
    }

    /// <summary>
    /// Chooses the proxy endpoint nearest the target point along the other axis, then scores the
    /// gap along significantDimension. For X with target (100,200), Pt1 (90,195) and Pt2 (300,20),
    /// the height gaps are 5 and 180, so Pt1 is picked and the score is |100-90| = 10. Ties pick
    /// Pt2.
    /// </summary>
    protected float Difference()
    {
        Point targetPoint = GetTargetPointPosition();
        // A selector outside the four handled cases yields null, which scores 0 and is therefore
        // reported as Done.
        if(targetPoint == null)
        {
            return 0.0f;
        }

        switch (significantDimension)
        {
            case PhotoMatchEnums.Dimension.X:
                {
                    // figure out which end point on the lerp'd segment we actually are concerned about
                    float heightDist1 = Mathf.Abs((float)(ProxySegment.Pt1.y - targetPoint.y));
                    float heightDist2 = Mathf.Abs((float)(ProxySegment.Pt2.y - targetPoint.y));
                    Point lerpPoint = heightDist1 < heightDist2 ? ProxySegment.Pt1 : ProxySegment.Pt2;

                    return (float)Math.Abs(targetPoint.x - lerpPoint.x);
                }
            case PhotoMatchEnums.Dimension.Y:
                {
                    // figure out which end point on the lerp'd segment we actually are concerned about
                    float widthDist1 = Mathf.Abs((float)(ProxySegment.Pt1.x - targetPoint.x));
                    float widthDist2 = Mathf.Abs((float)(ProxySegment.Pt2.x - targetPoint.x));
                    Point lerpPoint = widthDist1 < widthDist2 ? ProxySegment.Pt1 : ProxySegment.Pt2;

                    return (float)Math.Abs(targetPoint.y - lerpPoint.y);
                }
            default:
                break;
        }

        return 0.0f;
    }

    /// <summary>
    /// BottomY takes the endpoint with the larger y, which is lower in image coordinates where y
    /// grows downward, as PlanePoint also assumes; equal y gives Pt2 for BottomY and Pt1 for TopY.
    /// LeftX and RightX return Pt1 and Pt2 as stored, so they rely on the target segment's endpoint
    /// order.
    /// </summary>
    private Point GetTargetPointPosition()
    {
        switch (targetPointSelector)
        {
            case PhotoMatchEnums.PointSelector.BottomY:
                {
                    return Target.Segment.Pt1.y > Target.Segment.Pt2.y ? Target.Segment.Pt1 : Target.Segment.Pt2;
                }
            case PhotoMatchEnums.PointSelector.TopY:
                {
                    return Target.Segment.Pt1.y > Target.Segment.Pt2.y ? Target.Segment.Pt2 : Target.Segment.Pt1;
                }
            case PhotoMatchEnums.PointSelector.LeftX:
                {
                    return Target.Segment.Pt1;
                }
            case PhotoMatchEnums.PointSelector.RightX:
                {
                    return Target.Segment.Pt2;
                }
            default:
                break;
        }

        return null;
    }
}

/// <summary>
/// This is a lerp operation -- applied EACH iteration with a left and right camvase surface that has not yet reached its target.
/// Converges quickly on the match.
/// </summary>
public class RoomCameraYawModifier : AbstractRoomBoxModifier
{
    /// <summary>
    /// Yaw amount per change; it shrinks by 0.85 at each reversal.
    /// </summary>
    private float yawStep;
    int dir = 1;
    /// <summary>
    /// While false, the next Worse flips direction instead of counting as an overshoot; it is reset
    /// after each reversal so the smaller step can choose its direction again.
    /// </summary>
    private bool hasDeterminedDir = false;
    private int numPingPongsSoFar = 0;
    /// <summary>
    /// Lifetime budget of reversals, never reset: after all 12, the step is 0.85^12, about 0.142 of
    /// its start, so the default 0.001 ends near 0.000142.
    /// </summary>
    private int numPingPongsTotal = 12;
    private string dbg = string.Empty;
    private int iterCount = 0;

    public RoomCameraYawModifier(AbstractRoomBoxOperationTerminator condition, float yawStep = 0.001f)
        : base(condition)
    {
        this.yawStep = yawStep;
    }

    /// <summary>
    /// Keeps the condition's Worse from reaching the caller. A Worse either flips direction and
    /// retries, or undoes the step, shrinks it and reverses, until the reversal budget is spent and
    /// Done is returned. Recursion stays bounded because every recursive path either sets
    /// hasDeterminedDir or uses up a reversal.
    /// </summary>
    protected override AbstractRoomBoxOperationTerminator.TerminationCheckResult RunModifyOperation(RoomManager room)
    {
        iterCount++;
        // The baseline is taken before the yaw, so Check measures this step alone; each recursive
        // call takes a fresh baseline from the restored pose.
        condition.PreModify();
        bool ok = room.HandleRoomCameraOrientationChangeRequest(new Vector3(0, yawStep * dir, 0), false);

        // A refused rotation tries the opposite direction once and then reports Done; setting
        // hasDeterminedDir first keeps the retry from recursing again.
        if (!ok)
        {
            // can't rotate so the only way to go is worse, if we haven't tried a dir yet, try the other side
            if(!hasDeterminedDir)
            {
                dir = -dir;
                hasDeterminedDir = true;
                return RunModifyOperation(room);
            }
            else
            {
                return AbstractRoomBoxOperationTerminator.TerminationCheckResult.Done;
            }            
        }

        AbstractRoomBoxOperationTerminator.TerminationCheckResult res = condition.Check();

        // check here, the first time only, to see if worse.. try other direction...
        if (res == AbstractRoomBoxOperationTerminator.TerminationCheckResult.Worse && !hasDeterminedDir)
        {
            dir = -dir;
            hasDeterminedDir = true;
            // With dir already flipped, this requests the opposite of the step just taken, undoing
            // it; the recursive call then steps the new way from the original pose.
            room.HandleRoomCameraOrientationChangeRequest(new Vector3(0, yawStep * dir, 0), false); // go back a step and try the other way, hasDeterminedDir == true ensures the base case
            iterCount = 0;
            return RunModifyOperation(room);
        }

        // decrement step size and apply lerp to the synthetic with a reversed direction
        if (res == AbstractRoomBoxOperationTerminator.TerminationCheckResult.Worse)
        {
            if (numPingPongsSoFar < numPingPongsTotal)
            {
                // should be set here anyway
                hasDeterminedDir = false;

                numPingPongsSoFar++;
                // The undo uses the step size before it is shrunk, so it matches the step just
                // taken.
                room.HandleRoomCameraOrientationChangeRequest(new Vector3(0, yawStep * -dir, 0), false);
                yawStep = yawStep * 0.85f;
                dir = -dir;
                iterCount = 0;
                return RunModifyOperation(room);
            }
            else
            {
                return AbstractRoomBoxOperationTerminator.TerminationCheckResult.Done;
            }
        }
        return res;
    }

    // debug
    private void PrintResults()
    {
        Debug.Log("+++++++++++++++++++++++++++:\n" + dbg);
    }
}

/// <summary>
/// This is a lerp operation -- applied EACH iteration with a left and right camvase surface that has not yet reached its target.
/// Converges quickly on the match.
/// </summary>
public class RoomEdgeRotateModifier : AbstractRoomBoxModifier
{
    private float yawStep;
    int dir = 1;
    private bool hasDeterminedDir = false;
    private int iterCount = 0;
    private EdgeType.EdgeCode rotationEdge;

    /// <summary>
    /// Accepts only AngleMinimizeTerminationCondition, which DetermineDirection relies on when it
    /// casts condition to read ThisDelta.
    /// </summary>
    public RoomEdgeRotateModifier(AngleMinimizeTerminationCondition condition, EdgeType.EdgeCode rotationEdge, float yawStep = 0.001f)
        : base(condition)
    {
        this.yawStep = yawStep;
        this.rotationEdge = rotationEdge;
    }

    /// <summary>
    /// Direction is probed only on the first call; after that, every call rotates one step and
    /// returns Check's verdict unchanged, so a Worse stops the procedure without reversing or
    /// shrinking the step.
    /// </summary>
    protected override AbstractRoomBoxOperationTerminator.TerminationCheckResult RunModifyOperation(RoomManager room)
    {
        iterCount++;
        condition.PreModify();

        if (!hasDeterminedDir)
        {
            AbstractRoomBoxOperationTerminator.TerminationCheckResult determinedDirRes = DetermineDirection(room);
            if (determinedDirRes == AbstractRoomBoxOperationTerminator.TerminationCheckResult.Done)
            {
                return determinedDirRes;
            }
        }

        // do the rotation
        room.RotateAroundCorner(rotationEdge, yawStep * dir, true);
        AbstractRoomBoxOperationTerminator.TerminationCheckResult res = condition.Check();
        return res;
    }

    /// <summary>
    /// Probes one step each way from the start pose, both against the PreModify baseline: +step,
    /// then back two steps to -step, then forward one to restore the start. If both probes are
    /// Worse, the start is kept and Done is returned. A probe that reaches Done is moved to, with
    /// the +dir probe taking precedence. Otherwise dir points toward the probe with the smaller
    /// delta and stays unchanged on a tie.
    /// </summary>
    private AbstractRoomBoxOperationTerminator.TerminationCheckResult DetermineDirection(RoomManager room)
    {
        hasDeterminedDir = true;

        // rotate once in the dir
        room.RotateAroundCorner(rotationEdge, yawStep * dir, true);
        AbstractRoomBoxOperationTerminator.TerminationCheckResult res0 = condition.Check();
        float thisDelta0 = ((AngleMinimizeTerminationCondition)condition).ThisDelta;

        // rotate twice neg dir
        room.RotateAroundCorner(rotationEdge, yawStep * -dir, true);
        room.RotateAroundCorner(rotationEdge, yawStep * -dir, true);
        AbstractRoomBoxOperationTerminator.TerminationCheckResult res1 = condition.Check();
        float thisDelta1 = ((AngleMinimizeTerminationCondition)condition).ThisDelta;

        // rotate once again in dir -- back to the starting orientation
        room.RotateAroundCorner(rotationEdge, (yawStep * dir), true);

        if (res0 == AbstractRoomBoxOperationTerminator.TerminationCheckResult.Worse &&
            res1 == AbstractRoomBoxOperationTerminator.TerminationCheckResult.Worse)
        {
            return AbstractRoomBoxOperationTerminator.TerminationCheckResult.Done;
        }

        if (res0 == AbstractRoomBoxOperationTerminator.TerminationCheckResult.Done)
        {
            room.RotateAroundCorner(rotationEdge, (yawStep * dir), true);
            return AbstractRoomBoxOperationTerminator.TerminationCheckResult.Done;
        }
        else if (res1 == AbstractRoomBoxOperationTerminator.TerminationCheckResult.Done)
        {
            room.RotateAroundCorner(rotationEdge, (yawStep * -dir), true);
            return AbstractRoomBoxOperationTerminator.TerminationCheckResult.Done;
        }

        // which is lower?
        if (thisDelta0 > thisDelta1)
        {
            dir = -dir;
        }

        return AbstractRoomBoxOperationTerminator.TerminationCheckResult.Better;
    }
}

/// <summary>
/// Move the back and side surfaces so that they meet at the point on the plane under the screen point
/// </summary>
public class CornerMatchProcedure : AbstractRoomBoxModifier
{
    protected SurfaceManager backSurface;
    protected SurfaceManager sideSurface;
    protected RoomSeamProxy edgeProxy;
    protected SurfaceManager planeSurface;
    protected Point screenPoint;
    protected Vector2 imageDims;

    public CornerMatchProcedure(AbstractRoomBoxOperationTerminator condition, SurfaceManager backSurface, SurfaceManager sideSurface, SurfaceManager planeSurface, RoomSeamProxy edgeProxy,
        Point screenPoint, Vector2 imageDims) 
        : base(condition)
    {
        this.backSurface = backSurface;
        this.sideSurface = sideSurface;
        this.edgeProxy = edgeProxy;
        this.planeSurface = planeSurface;
        this.screenPoint = screenPoint;
        this.imageDims = imageDims;
    }

    /// <summary>
    /// Runs once: Done on success and Worse on any failure both make Modify return true. If the
    /// side surface cannot be moved, the back surface's move has already been applied and stays.
    /// </summary>
    protected override AbstractRoomBoxOperationTerminator.TerminationCheckResult RunModifyOperation(RoomManager room)
    {
        Vector3 planePoint = Vector3.zero;
        if (!PlanePoint(room, ref planePoint))
        {
            Debug.Log("Failed to find plane point. Screen point is in impossible situation");
            return AbstractRoomBoxOperationTerminator.TerminationCheckResult.Worse;
        }

        // move back surface to point on plane
        Vector3 backSurfaceDelta = Vector3.zero;
        if(!SurfaceDelta(backSurface, planePoint, ref backSurfaceDelta))
        {
            Debug.Log("Cannot move the back surface!");
            return AbstractRoomBoxOperationTerminator.TerminationCheckResult.Worse;
        }
        room.MoveSurfaceByVector(backSurface.surfaceType, backSurfaceDelta);
        
        Vector3 sideSurfaceDelta = Vector3.zero;
        if (!SurfaceDelta(sideSurface, planePoint, ref sideSurfaceDelta))
        {
            Debug.Log("Cannot move the side surface!");
            return AbstractRoomBoxOperationTerminator.TerminationCheckResult.Worse;
        }
        room.MoveSurfaceByVector(sideSurface.surfaceType, sideSurfaceDelta);
        
        return AbstractRoomBoxOperationTerminator.TerminationCheckResult.Done;
    }

    private bool PlanePoint(RoomManager room, ref Vector3 worldPoint)
    {
        // Maps image coordinates to viewport space, flipping y because viewport y grows upward;
        // for example, (320,120) in a 640x480 image gives (0.5, 0.75).
        Vector3 viewportSpace = new Vector3((float)screenPoint.x / (float)imageDims.x, 1 - ((float)screenPoint.y / (float)imageDims.y), 0);
        Ray viewportToWorldRay = room.GetRoomCamera().ViewportPointToRay(viewportSpace);

        // The plane passes through planeSurface's position with its up axis as normal; Raycast
        // fails when the ray is parallel to it or meets it behind the camera.
        Plane plane = new Plane(planeSurface.transform.up, planeSurface.transform.position);
        float distance = 0;
        if (!plane.Raycast(viewportToWorldRay, out distance))
        {
            return false;
        }

        worldPoint = viewportToWorldRay.GetPoint(distance);

        return true;
    }

    /// <summary>
    /// Computes the move along originSurface's up axis that puts its position on the plane through
    /// pointOnPlane with that same normal, so the surface only slides along its own normal.
    /// </summary>
    private bool SurfaceDelta(SurfaceManager originSurface, Vector3 pointOnPlane, ref Vector3 delta)
    {
        Plane badPlane = new Plane(originSurface.transform.up, pointOnPlane);
        Vector3 start = originSurface.transform.position;
        Vector3 dir = originSurface.transform.up;
        // GetSide is true when start lies on the normal's side, so the ray is turned to point back
        // toward the plane; Raycast counts only hits ahead of the ray start.
        if(badPlane.GetSide(start))
        { 
            dir = -dir;
        }

        Ray dirRay = new Ray(start, dir);
        float distance = 0;
        if (!badPlane.Raycast(dirRay, out distance))
        {
            return false;
        }

        Vector3 endPoint = dirRay.GetPoint(distance);
        // Example: a surface at y=2 with up (0,1,0) and a point at y=0.5 flips dir downward, hits
        // at distance 1.5 and gives a delta of (0,-1.5,0).
        delta = endPoint - start;

        return true;
    }

    private Vector3 SideSurfacePoint(Vector3 pointOnPlane)
    {
        return Vector3.one;
    }
}
