/*
 * Builds an image-space polygon for one room surface out of its projected seam lines, then turns
 * that polygon into a world position on the surface. PolyForSurface looks up which seams bound the
 * surface type and collects each seam proxy's projected endpoints. It sorts them clockwise around
 * their average and inserts image corners wherever the outline runs along the frame between two
 * borders, then optionally flips y and normalizes. GetCentralPosition takes that polygon in pixel
 * coordinates with a top-left origin, finds its centroid and casts a camera ray through it against
 * the surface's layer. It then pushes the hit point away from adjacent surfaces by a margin.
 * Corner points and debug colours are cached per instance on first use; the surface-to-seam table
 * is static and shared.
 */
using System.Collections.Generic;
using UnityEngine;
using OpenCVForUnity;

public class SurfacePolyExtractor
{
  /// <summary>
  /// Projected seams keyed by seam code; any seam missing from this dictionary is skipped while the
  /// polygon is assembled.
  /// </summary>
  protected Dictionary<EdgeType.EdgeCode, RoomSeamProxy> proxies;
  /// <summary>
  /// Image width in x and height in y, in pixels; used to cull segments, detect border points,
  /// place corners, flip y and normalize.
  /// </summary>
  protected Vector2 imageSize;
  /// <summary>
  /// Camera whose viewport is used to turn the polygon centroid into a world-space ray.
  /// </summary>
  protected Camera translator;

  /// <summary>
  /// Optional target for DebugDraw; when null, drawing is skipped entirely.
  /// </summary>
  protected DrawingSurface debugSurface;

  /// <summary>
  /// None marks a point lying inside the image, away from every border.
  /// </summary>
  protected enum ImageEdge { Top, Right, Left, Bottom, None };
  protected enum Corner { TopLeft, TopRight, BottomRight, BottomLeft };

  public SurfacePolyExtractor (Dictionary<EdgeType.EdgeCode, RoomSeamProxy> proxies, Vector2 imageSpaceDimensions, Camera translator, DrawingSurface debugSurface = null)
  {
    this.proxies = proxies;
    this.imageSize = imageSpaceDimensions;
    this.translator = translator;
    this.debugSurface = debugSurface;
  }

  protected Dictionary<Corner, Point> cornerPoints;
  /// <summary>
  /// Built once on first access; imageSize is only assigned in the constructor, so the cached
  /// corners always match it, with (0,0) at top-left and y growing downward.
  /// </summary>
  protected Dictionary<Corner, Point> CornerPoints
  {
    get {
      if (cornerPoints == null) {
        cornerPoints = new Dictionary<Corner, Point> () {
          { Corner.TopLeft, new Point (0, 0) },
          { Corner.TopRight, new Point (imageSize.x, 0) },
          { Corner.BottomRight, new Point (imageSize.x, imageSize.y ) },
          { Corner.BottomLeft, new Point (0, imageSize.y) }
        };
      }
      return cornerPoints;
    }
  }

  /// <summary>
  /// Returns an empty list when the surface type has no seam entry or fewer than two distinct
  /// endpoints survive culling; otherwise pixel coordinates with a top-left origin unless the flags
  /// say otherwise.
  /// </summary>
  public List<Point> PolyForSurface (SurfaceManager.SurfaceType surfaceType, bool topLeftIsOrigin = true, bool normalized = false)
  {
    // Endpoints are collected as Vector2 so AddSeamSegmentsToPoly can skip duplicates shared by
    // neighbouring seams.
    List<Vector2> poly = new List<Vector2>();
    List<EdgeType.EdgeCode> edges = EdgesForSurface (surfaceType);
    List<Point> polyPts =  new List<Point>();

    if (edges == null) {
      return polyPts;
    }

    foreach (EdgeType.EdgeCode edge in edges) {
      AddSeamSegmentsToPoly (edge, ref poly);
    }

    // Fewer than two points cannot describe an outline, and the later averaging needs a non-empty
    // list.
    if (poly.Count < 2) {
      return polyPts;
    }

    foreach (Vector2 pt in poly) {
      polyPts.Add (new Point (pt.x, pt.y));
    }

    // Order poly clockwise
    Clockwiseify (ref polyPts);

    // Corner insertion compares each point with its successor, so it needs the clockwise order
    // established just above.
    polyPts = AddCornersToPoly (polyPts, surfaceType);

    // Done after corner insertion because PointOnEdge and the corner table assume a top-left
    // origin; e.g. with height 480, y = 100 becomes 380.
    if (!topLeftIsOrigin) {
      // Flip y-values
      foreach (Point pt in polyPts) {
        pt.y = imageSize.y - pt.y;
      }
    }

    // Applied after any flip; e.g. x = 320 in a 640-wide image becomes 0.5.
    if (normalized) {
      foreach (Point pt in polyPts) {
        pt.y = pt.y / imageSize.y;
        pt.x = pt.x / imageSize.x;
      }
    }

    return polyPts;
  }

  /// <summary>
  /// worldPosition is written only when the raycast hits; the margin is in world units and is
  /// passed through to ConstrainWorldPosWithinSurface.
  /// </summary>
  public bool GetCentralPosition (SurfaceManager surface, ref Vector3 worldPosition, float requiredMarginFromEdge = 0.0f)
  {
    // Top-left-origin pixels are required here because WorldPositionForSurfaceTarget performs its
    // own y flip when building the viewport point.
    List<Point> poly = PolyForSurface (surface.surfaceType, topLeftIsOrigin: true, normalized: false);
    if (WorldPositionForSurfaceTarget (surface, poly, ref worldPosition, requiredMarginFromEdge))
    {
      return true;
    }
    return false;
  }

  private string PolyAsString(List<Point> poly)
  {
    // Each point is written with at most two decimals and followed by a comma and space.
    string s = "[";
    foreach (Point pt in poly)
    {
      s += "("+pt.x.ToString("0.##")+","+pt.y.ToString("0.##")+"), ";
    }
    return s;
  }

  /// <summary>
  /// Reads from poly while inserting into a copy. The final clockwise sort re-places every point,
  /// so the insertion index only has to keep the list valid.
  /// </summary>
  private List<Point> AddCornersToPoly(List<Point> poly, SurfaceManager.SurfaceType surfaceType)
  {
    List<Point> polyCornered = DeepCopyList (poly);
    int added = 0;

    // The modulo pairs the last point with the first, so the closing side of the outline is
    // checked too.
    for (int i = 0; i < poly.Count; i++)
    {
      Point curr = poly [i];
      Point next = poly [(i + 1) % poly.Count];

      ImageEdge sEdge = PointOnEdge (curr);
      ImageEdge eEdge = PointOnEdge (next);

      // A side whose endpoints touch two different borders must travel along the image frame,
      // which means passing one or more corners.
      if (sEdge != ImageEdge.None && eEdge != ImageEdge.None && sEdge != eEdge)
      {
        List<Point> cornerPoints = PointsBetweenEdges(sEdge, eEdge, surfaceType);
        if (cornerPoints.Count > 0) {
          for (int j = 0; j < cornerPoints.Count; j++) {
            // A fresh Point is inserted so that the in-place flip and normalization in
            // PolyForSurface never alter the cached CornerPoints.
            polyCornered.Insert(i + added, new Point(cornerPoints[j].x, cornerPoints[j].y));
          }
          added += cornerPoints.Count;
        }
      }
    }

    // order points clockwise
    Clockwiseify(ref polyCornered);

    return polyCornered;
  }

  /// <summary>
  /// Tolerance is 0.05% of each dimension; e.g. a 640-wide image gives 0.32 px. Points beyond the
  /// frame also count as border points. The checks run Left, Top, Right, Bottom, so a point near
  /// the top-left corner reports Left.
  /// </summary>
  private ImageEdge PointOnEdge(Point pt)
  {
    double lim1 = 0.0005 * imageSize.x;
    double lim2 = 0.0005 * imageSize.y;

    if (pt.x > lim1 && pt.x < imageSize.x - lim1 &&
        pt.y > lim2 && pt.y < imageSize.y - lim2)
    {
      return ImageEdge.None;
    }

    if (pt.x < lim1)
    {
      return ImageEdge.Left;
    }
    else if (pt.y < lim2)
    {
      return ImageEdge.Top;
    }
    else if (pt.x > imageSize.x - lim1)
    {
      return ImageEdge.Right;
    }
    else if (pt.y > imageSize.y - lim2)
    {
      return ImageEdge.Bottom;
    }

    return ImageEdge.None;
  }

  /// <summary>
  /// Walks clockwise (top, right, bottom, left) from the start border to the end border, listing
  /// each corner passed; e.g. Top to Bottom yields TopRight then BottomRight. The same border, or
  /// None, yields nothing.
  /// </summary>
  private List<Point> PointsBetweenEdges(ImageEdge start, ImageEdge end, SurfaceManager.SurfaceType surfaceType)
  {
    List<Point> corners = new List<Point>();

    switch (start)
    {
        case ImageEdge.Top:
        {
          switch (end)
          {
            case ImageEdge.Right:
              corners.Add(CornerPoints[Corner.TopRight]);
              break;
            case ImageEdge.Bottom:
              corners.Add(CornerPoints[Corner.TopRight]);
              corners.Add(CornerPoints[Corner.BottomRight]);
              break;
            case ImageEdge.Left:
              corners.Add(CornerPoints[Corner.TopRight]);
              corners.Add(CornerPoints[Corner.BottomRight]);
              corners.Add(CornerPoints[Corner.BottomLeft]);
              break;
          }
          break;
        }
        case ImageEdge.Right:
        {
          // For the ceiling, a side starting on the right border adds no corners at all.
          if (surfaceType == SurfaceManager.SurfaceType.CEILING)
          {
            return corners;
          }

          switch (end)
          {
            case ImageEdge.Bottom:
              corners.Add(CornerPoints[Corner.BottomRight]);
              break;
            case ImageEdge.Left:
              corners.Add(CornerPoints[Corner.BottomRight]);
              corners.Add(CornerPoints[Corner.BottomLeft]);
              break;
            case ImageEdge.Top:
              corners.Add(CornerPoints[Corner.BottomRight]);
              corners.Add(CornerPoints[Corner.BottomLeft]);
              corners.Add(CornerPoints[Corner.TopLeft]);
              break;
          }
          break;
        }
        case ImageEdge.Bottom:
        {
          switch (end)
          {
            case ImageEdge.Left:
              corners.Add(CornerPoints[Corner.BottomLeft]);
              break;
            case ImageEdge.Top:
              corners.Add(CornerPoints[Corner.BottomLeft]);
              corners.Add(CornerPoints[Corner.TopLeft]);
              break;
            case ImageEdge.Right:
              corners.Add(CornerPoints[Corner.BottomLeft]);
              corners.Add(CornerPoints[Corner.TopLeft]);
              corners.Add(CornerPoints[Corner.TopRight]);
              break;
          }
          break;
        }
        case ImageEdge.Left:
        {
          // For the floor, a side starting on the left border adds no corners at all.
          if (surfaceType == SurfaceManager.SurfaceType.FLOOR)
          {
            return corners;
          }

          switch (end)
          {
            case ImageEdge.Top:
              corners.Add(CornerPoints[Corner.TopLeft]);
              break;
            case ImageEdge.Right:
              corners.Add(CornerPoints[Corner.TopLeft]);
              corners.Add(CornerPoints[Corner.TopRight]);
              break;
            case ImageEdge.Bottom:
              corners.Add(CornerPoints[Corner.TopLeft]);
              corners.Add(CornerPoints[Corner.TopRight]);
              corners.Add(CornerPoints[Corner.BottomRight]);
              break;
          }
          break;
        }
    }

    return corners;
  }

  /// <summary>
  /// Creates new Point objects so edits to the copy leave the source list's points untouched.
  /// </summary>
  private List<Point> DeepCopyList(List<Point> poly)
  {
    List<Point> copy = new List<Point>();
    foreach (Point pt in poly)
    {
      copy.Add(new Point(pt.x, pt.y));
    }
    return copy;
  }

  /// <summary>
  /// Sorts in place with ClockwisePointComparer, measuring each point relative to the average of
  /// all vertices.
  /// </summary>
  private void Clockwiseify(ref List<Point> poly)
  {
    Point center = AveragePoint(poly);
    poly.Sort(new ClockwisePointComparer(center));
  }

  /// <summary>
  /// Callers only pass lists of at least two points, so the division by Count never meets zero.
  /// </summary>
  private Point AveragePoint(List<Point> poly)
  {
    Point avg = new Point(0.0, 0.0);
    foreach (Point pt in poly)
    {
      avg.x += pt.x;
      avg.y += pt.y;
    }

    avg.x /= poly.Count;
    avg.y /= poly.Count;

    return avg;
  }

  /// <summary>
  /// Adds both endpoints of one seam's projected segment, unless the proxy is missing, the
  /// projection fails, or the whole segment lies beyond a single image border.
  /// </summary>
  private void AddSeamSegmentsToPoly(EdgeType.EdgeCode edge, ref List<Vector2> poly)
  {
    if (!proxies.ContainsKey(edge))
    {
      return;
    }

    RoomSeamProxy proxy = proxies[edge];

    LineSegment imageSpaceEdgeSegment = new LineSegment();
    if (proxy.EdgeToImageSpaceSegment(ref imageSpaceEdgeSegment, imageSize))
    {
      // Both endpoints beyond the same border, e.g. both x < 0, means the seam is off-screen. A
      // segment only partly outside keeps its outside endpoint, which PointOnEdge then treats as a
      // border point.
      if ((imageSpaceEdgeSegment.Pt1.x < 0 && imageSpaceEdgeSegment.Pt2.x < 0) ||
          (imageSpaceEdgeSegment.Pt1.x > imageSize.x && imageSpaceEdgeSegment.Pt2.x > imageSize.x) ||
          (imageSpaceEdgeSegment.Pt1.y < 0 && imageSpaceEdgeSegment.Pt2.y < 0) ||
          (imageSpaceEdgeSegment.Pt1.y > imageSize.y && imageSpaceEdgeSegment.Pt2.y > imageSize.y))
      {
        return;
      }

      Vector2 ptA = new Vector2((float)imageSpaceEdgeSegment.Pt1.x, (float)imageSpaceEdgeSegment.Pt1.y);
      Vector2 ptB = new Vector2((float)imageSpaceEdgeSegment.Pt2.x, (float)imageSpaceEdgeSegment.Pt2.y);

      // Neighbouring seams that share a room corner report the same endpoint; it is added once
      // when the coordinates match.
      if (!poly.Contains(ptA))
      {
        poly.Add(ptA);
      }

      if (!poly.Contains(ptB))
      {
        poly.Add(ptB);
      }
    }
  }

  private bool WorldPositionForSurfaceTarget(SurfaceManager surface, List<Point> poly, ref Vector3 worldPos, float requiredMarginFromEdge)
  {
    Point centroid = CVUtils.GetCentroid(poly);

    DebugDraw(surface.surfaceType, poly, centroid);

    Vector2 avgCenter = new Vector2((float)centroid.x, (float)centroid.y);

    // Viewport coordinates run 0 to 1 with a bottom-left origin, hence the y flip; e.g. centroid
    // (320, 120) in 640x480 becomes (0.5, 0.75).
    Vector3 viewPortPos = new Vector3(avgCenter.x / imageSize.x, 1 - avgCenter.y / imageSize.y, 0.0f);

    Ray ray = this.translator.ViewportPointToRay(viewPortPos);
    RaycastHit hit;
    // A mask holding only the surface's own layer keeps the ray from stopping on other geometry.
    int surfaceLayer = 1 << surface.gameObject.layer;

    bool successfulHit = Physics.Raycast(ray.origin, ray.direction, out hit, float.MaxValue, surfaceLayer);

    if (successfulHit && hit.collider != null)
    {
      worldPos = ConstrainWorldPosWithinSurface(surface, hit.point, requiredMarginFromEdge);
      return true;
    }
    return false;
  }

  protected Vector3 ConstrainWorldPosWithinSurface(SurfaceManager surface, Vector3 worldPos, float requiredMarginWorldUnits)
  {
    /** The largest the adjacement constraint can get is:
      *   our x value will never exceed the larger of either width or length of object
      *     because that would only occur if a constraint plane is orthogonal and the 
      *     full width of the object has to shift to make room for it (worst case - will need to be proven)
      *   our y will NEVER exceed the edge height because our viewpoint cannot fall outside of the poly
      *   our z will NEVER exceed 0, since any constraint would push us off of the surface
      *     entirely, so our raycast would go right through the surface we are explicitly
      *     raycast at to begin with - we only work with double back constraints on the
      *     first pass, because that particular edge cannot horizontally hash with others
      *     - when other constraint planes are added, a subsequent call using a new starting
      *     position will occur, where the z value could deviate again
      */

    Vector3 constraintSum = Vector3.zero;

    foreach (SurfaceManager sm in surface.Adjacents)
    {
      Plane plane = new Plane(sm.transform.up, sm.transform.position);
      Ray rayFromOtherPlane = new Ray(worldPos, -sm.transform.up);

      float result = 0f;

      // Plane.Raycast fails when the ray is parallel to the plane or the plane lies behind it, so
      // only adjacent planes below worldPos along their own up axis, and nearer than the margin,
      // contribute.
      if (plane.Raycast (rayFromOtherPlane, out result) && result < requiredMarginWorldUnits)
      {
        Vector3 constrainedPt = rayFromOtherPlane.GetPoint (requiredMarginWorldUnits);
        Vector3 diffToHit = worldPos - constrainedPt;
                
        diffToHit.Normalize ();
        // diffToHit equals the adjacent surface's up direction, scaled to the shortfall; e.g.
        // margin 0.5 and distance 0.2 push 0.3 along that up axis. Pushes from several neighbours
        // add together.
        diffToHit *= requiredMarginWorldUnits - result;

        constraintSum += diffToHit;
      }
    }

    return worldPos + constraintSum;
  }

  /// <summary>
  /// Returns null for a type missing from the table; PolyForSurface turns that into an empty
  /// polygon.
  /// </summary>
  protected static List<EdgeType.EdgeCode> EdgesForSurface (SurfaceManager.SurfaceType type)
  {
    if (SurfaceToEdgesMap().ContainsKey (type)) 
    {
      return SurfaceToEdgesMap () [type];
    }
    return null;
  }

  private static Dictionary<SurfaceManager.SurfaceType, List<EdgeType.EdgeCode>> surfaceToEdgesMap;
  /// <summary>
  /// Built once and shared by all instances; seam order within a list does not matter because the
  /// points are sorted clockwise afterwards.
  /// </summary>
  protected static Dictionary<SurfaceManager.SurfaceType, List<EdgeType.EdgeCode>> SurfaceToEdgesMap ()
  {
    if (surfaceToEdgesMap == null)
    {
      surfaceToEdgesMap = new Dictionary<SurfaceManager.SurfaceType, List<EdgeType.EdgeCode>>();

      surfaceToEdgesMap.Add(
        SurfaceManager.SurfaceType.BACKWALL, 
        new List<EdgeType.EdgeCode>(){
          EdgeType.EdgeCode.BackCeiling,
          EdgeType.EdgeCode.BackFloor,
          EdgeType.EdgeCode.LeftBack,
          EdgeType.EdgeCode.RightBack
        }
      );

      surfaceToEdgesMap.Add(
        SurfaceManager.SurfaceType.RIGHTWALL, 
        new List<EdgeType.EdgeCode>(){
          EdgeType.EdgeCode.RightBack,
          EdgeType.EdgeCode.RightCeiling,
          EdgeType.EdgeCode.RightFloor
        }
      );

      surfaceToEdgesMap.Add(
        SurfaceManager.SurfaceType.LEFTWALL, 
        new List<EdgeType.EdgeCode>(){
          EdgeType.EdgeCode.LeftBack,
          EdgeType.EdgeCode.LeftCeiling,
          EdgeType.EdgeCode.LeftFloor
        }
      );

      surfaceToEdgesMap.Add(
        SurfaceManager.SurfaceType.FLOOR, 
        new List<EdgeType.EdgeCode>(){
          EdgeType.EdgeCode.LeftFloor,
          EdgeType.EdgeCode.BackFloor,
          EdgeType.EdgeCode.RightFloor
        }
      );

      surfaceToEdgesMap.Add(
        SurfaceManager.SurfaceType.CEILING, 
        new List<EdgeType.EdgeCode>(){
          EdgeType.EdgeCode.LeftCeiling,
          EdgeType.EdgeCode.BackCeiling,
          EdgeType.EdgeCode.RightCeiling
        }
      );
    }
    return surfaceToEdgesMap;
  }

  /// <summary>
  /// Clears the debug image to black, draws every vertex as a filled circle of radius 10 in the
  /// surface's colour and the centroid in white, then presents it.
  /// </summary>
  private void DebugDraw(SurfaceManager.SurfaceType type, List<Point> points, Point centroid)
  {
    if (debugSurface == null)
    {
      return;
    }

    debugSurface.Activate();

    debugSurface.Surface.setTo(Scalar.all(0));

    // The colour map covers the same five surface types as the seam table, so any type that yields
    // a polygon has a colour.
    Scalar colorCode = DebugColorMap[type];

    foreach (Point pt in points) 
    {
      Imgproc.circle (debugSurface.Surface, pt, 10, colorCode, -1);
    }

    Imgproc.circle(debugSurface.Surface, centroid, 10, new Scalar(255, 255, 255, 255), -1);

    debugSurface.Present();
  }

  protected Dictionary<SurfaceManager.SurfaceType, Scalar> colorMap;
  protected Dictionary<SurfaceManager.SurfaceType, Scalar> DebugColorMap
  {
    get 
    {
      if (colorMap == null) 
      {
        colorMap = new Dictionary<SurfaceManager.SurfaceType, Scalar>();
        colorMap.Add(SurfaceManager.SurfaceType.BACKWALL, new Scalar(255, 0, 0, 255));
        colorMap.Add(SurfaceManager.SurfaceType.LEFTWALL, new Scalar(0, 255, 0, 255));
        colorMap.Add(SurfaceManager.SurfaceType.RIGHTWALL, new Scalar(255, 0, 255, 255));
        colorMap.Add(SurfaceManager.SurfaceType.FLOOR, new Scalar(255, 255, 0, 255));
        colorMap.Add(SurfaceManager.SurfaceType.CEILING, new Scalar(0, 0, 255, 255));
      }
      return colorMap;
    }
  }
}
