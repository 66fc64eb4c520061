/*
 * Cuts the part of a room photo that lies behind each room surface out into its own texture and
 * caches it per surface type. The constructor copies the photo into an OpenCV Mat that every later
 * step reads. SurfaceReflection builds each texture on first request: PointSetForSurface turns two
 * seam proxies into a four-corner quad in image pixels, falling back to a thin strip at the image
 * edge, and the quad is then either perspective-warped into an outputWidth x outputHeight
 * rectangle or, with LeftShift held, masked in a full-size copy with its corners marked.
 * PointsForSurface rounds the seam endpoints, orders them through CVUtils, and clips them to the
 * image before they are used. VisiblePercentage separately reports how much of a wall's bounding
 * seams is visible, as two fractions.
 */
using UnityEngine;
using System.Collections.Generic;
using OpenCVForUnity;

public class RoomPhotoReflectionCutter
{
    /// <summary>
    /// Cache of finished textures, one per surface type; an entry is added once and then returned
    /// on every later request for that type.
    /// </summary>
    Dictionary<SurfaceManager.SurfaceType, Texture2D> textures;
    /// <summary>
    /// Seam proxies keyed by edge code; a missing key means that seam is unavailable, and the code
    /// then falls back to another seam pair or a fixed strip.
    /// </summary>
    Dictionary<EdgeType.EdgeCode, RoomSeamProxy> proxies;
    /// <summary>
    /// The photo as a 3-channel 8-bit Mat, created in the constructor and shared by all warps,
    /// masks and bounds checks.
    /// </summary>
    Mat source;
    int outputWidth;
    int outputHeight;
    /// <summary>
    /// Zero x marks "not yet computed"; SourceDims fills it on first read.
    /// </summary>
    Vector2 sourceDims = Vector2.zero;
    /// <summary>
    /// Both corner arrays are built lazily from the source size; the border version sits one pixel
    /// outside the image on every side.
    /// </summary>
    Point[] sourceRectPoints;
    Point[] sourceBorderRectPoints;

    /// <summary>
    /// The proxies dictionary is stored as passed, not copied, so seams added to it later are seen
    /// by surfaces that are built later.
    /// </summary>
    public RoomPhotoReflectionCutter(Dictionary<EdgeType.EdgeCode, RoomSeamProxy> proxies, Texture2D sourceTexture, int outputWidth, int outputHeight)
    {
        this.proxies = proxies;
        source = new Mat(sourceTexture.height, sourceTexture.width, CvType.CV_8UC3);
        Utils.texture2DToMat(sourceTexture, source);

        textures = new Dictionary<SurfaceManager.SurfaceType, Texture2D>();

        this.outputWidth = outputWidth;
        this.outputHeight = outputHeight;
    }

    /// <summary>
    /// Largest valid pixel coordinates (cols-1, rows-1), e.g. (639, 479) for a 640x480 photo; they
    /// are handed to each proxy to map a seam into image space.
    /// </summary>
    protected Vector2 SourceDims
    {
        get
        {
            if(sourceDims.x == 0)
            {
                sourceDims = new Vector2(source.cols() - 1, source.rows() - 1);
            }
            return sourceDims;
        }
    }

    /// <summary>
    /// Image corners in the order top-left, top-right, bottom-right, bottom-left; index 2 is
    /// therefore the maximum (x, y) used for clamping.
    /// </summary>
    protected Point[] SourceRectPoints
    {
        get
        {
            if(sourceRectPoints == null)
            { 
                sourceRectPoints = new Point[] 
                {
                    new Point(0, 0), 
                    new Point(source.cols() - 1, 0), 
                    new Point(source.cols() - 1, source.rows() - 1), 
                    new Point(0, source.rows() - 1)
                };
            }
            return sourceRectPoints;
        }
    }

    /// <summary>
    /// Same corner order as SourceRectPoints but one pixel further out, e.g. (-1,-1) to (640,480)
    /// for 640x480, so points lying on the image's own edge fall inside it.
    /// </summary>
    protected Point[] SourceBorderRectPoints
    {
        get
        {
            if(sourceBorderRectPoints == null)
            {
                sourceBorderRectPoints = new Point[]
                {
                    new Point(-1, -1),
                    new Point(source.cols(), -1),
                    new Point(source.cols(), source.rows()),
                    new Point(-1, source.rows())
                };
            }
            return sourceBorderRectPoints;
        }
    }

    /// <summary>
    /// Which path builds the texture depends on whether LeftShift is held on the first call for a
    /// type; later calls return the cached texture whatever the key state.
    /// </summary>
    public Texture2D SurfaceReflection(SurfaceManager.SurfaceType type)
    {
        if(!textures.ContainsKey(type))
        {
            if(Input.GetKey(KeyCode.LeftShift))
            {
                TextureForSurfaceWithoutWarp(type);
            }
            else
            {
                TextureForSurface(type);
            }
        }
        return textures[type];
    }

    /// <summary>
    /// Maps the surface quad onto the full output rectangle with a perspective transform and caches
    /// the result.
    /// </summary>
    protected void TextureForSurface(SurfaceManager.SurfaceType type)
    {
        Point[] sourcePts = PointSetForSurface(type);

        // Output corners in the order bottom-right, bottom-left, top-left, top-right, so
        // sourcePts[0] lands at the bottom-right pixel, sourcePts[1] at bottom-left, and so on.
        Point[] outputCornerPts = new Point[] 
        {
            new Point(outputWidth - 1, outputHeight - 1), 
            new Point(0, outputHeight - 1), 
            new Point(0, 0), 
            new Point(outputWidth - 1, 0)};
        MatOfPoint2f src_mat = new MatOfPoint2f(outputCornerPts);
        MatOfPoint2f dst_mat = new MatOfPoint2f(sourcePts);

        // The transform goes from the photo quad (dst_mat) to the output corners (src_mat), which
        // warpPerspective then applies to the whole source.
        Mat t_xform = Imgproc.getPerspectiveTransform(dst_mat, src_mat);
        Mat output = new Mat(outputHeight, outputWidth, CvType.CV_8UC3);
        Imgproc.warpPerspective(source, output, t_xform, output.size());
        Texture2D tex = new Texture2D(outputWidth, outputHeight, TextureFormat.RGB24, false);
        OpenCVForUnity.Utils.matToTexture2D(output, tex);
        textures.Add(type, tex);

        dst_mat.Dispose();
        src_mat.Dispose();
        t_xform.Dispose();
        output.Dispose();
    }

    /// <summary>
    /// Builds a photo-sized texture that keeps only the pixels inside the surface quad, black
    /// elsewhere, with the quad's corners marked.
    /// </summary>
    protected void TextureForSurfaceWithoutWarp(SurfaceManager.SurfaceType type)
    {
        Point[] sourcePts = PointSetForSurface(type);

        Point[] outputCornerPts = new Point[] 
        {
            new Point(outputWidth - 1, outputHeight - 1), 
            new Point(0, outputHeight - 1), 
            new Point(0, 0), 
            new Point(outputWidth - 1, 0)};

        MatOfPoint2f src_mat = new MatOfPoint2f(outputCornerPts);

        // source pts is a quad set from the seams, so we can use it
        // as the source as it is
        MatOfPoint2f dst_mat = new MatOfPoint2f(sourcePts);

        Mat output = new Mat(source.size(), CvType.CV_8UC3);
        output.setTo(Scalar.all(0));

        // The 8-bit single-channel Mat serves as a mask: fillPoly sets the quad interior to 255 so
        // copyTo copies only those pixels.
        Mat t_xform = new Mat(source.size(), CvType.CV_8UC1);
        t_xform.setTo(Scalar.all(0));
        MatOfPoint pointMat = new MatOfPoint(sourcePts);
        var matOfPointList = new List<MatOfPoint>();
        matOfPointList.Add(pointMat);
        Imgproc.fillPoly(t_xform, matOfPointList, Scalar.all(255));

        source.copyTo(output, t_xform);

        MarkCornersOfSourceQuad(output, sourcePts);
        
        // This texture matches the source size, not outputWidth x outputHeight as on the warp
        // path.
        Texture2D tex = new Texture2D(source.width(), source.height(), TextureFormat.RGB24, false);
        OpenCVForUnity.Utils.matToTexture2D(output, tex);
        textures.Add(type, tex);

        dst_mat.Dispose();
        src_mat.Dispose();
        t_xform.Dispose();
        output.Dispose();
    }

    /// <summary>
    /// Draws a filled circle of a distinct color at each of the four corners so the point order can
    /// be seen; each circle is pushed inward along the diagonal toward the opposite corner so it
    /// touches its corner.
    /// </summary>
    void MarkCornersOfSourceQuad(Mat source, Point[] pts)
    {
        int radius = 12;
        var colors = new Scalar[] { new Scalar(255, 0, 0, 255), new Scalar(255, 255, 0, 255), new Scalar(0, 255, 0, 255), new Scalar(0, 0, 255, 2555) };

        for(int i = 0; i < 4; i++)
        {
            int opposite = (i + 2) % 4;
            Vector2 dir = new Vector2((float)pts[opposite].x - (float)pts[i].x, (float)pts[opposite].y - (float)pts[i].y);
            dir.Normalize();
            // Example: corner (0,0) with opposite (30,40) gives direction (0.6,0.8) and a circle
            // centered at (7.2,9.6); if both corners coincide the direction is zero and the circle
            // is centered on the corner.
            Point markPoint = new Point(pts[i].x + dir.x * radius, pts[i].y + dir.y * radius);
            Imgproc.circle(source, markPoint, radius, colors[i], -1);
        }
    }

    /// <summary>
    /// Chooses the seam pair for the surface; each helper returns a fixed fallback strip when its
    /// seams do not give a quad.
    /// </summary>
    protected Point[] PointSetForSurface(SurfaceManager.SurfaceType type)
    {
        switch(type)
        {
            case SurfaceManager.SurfaceType.BACKWALL:
            // The front wall uses the back wall's seams.
            case SurfaceManager.SurfaceType.FRONTWALL:
                return BackWallPoints();
            case SurfaceManager.SurfaceType.CEILING:
                return CeilingPoints();
            case SurfaceManager.SurfaceType.FLOOR:
                return FloorPoints();
            case SurfaceManager.SurfaceType.LEFTWALL:
                return LeftWallPoints();
            case SurfaceManager.SurfaceType.RIGHTWALL:
                return RightWallPoints();
            // Unlisted types get a small fixed 10-pixel square near the top-left.
            default:
                Point[] points = new Point[]
                {
                    new Point(1, 1), new Point(10, 1), new Point(10, 10), new Point(1, 10)
                };
                return points;
        }
    }

    /// <summary>
    /// Uses the left wall's ceiling and floor seams; the fallback is an 11-pixel-wide full-height
    /// strip at the image's left edge.
    /// </summary>
    protected Point[] LeftWallPoints()
    {
        Point[] points = new Point[4];

        if (PointsForSurface(EdgeType.EdgeCode.LeftCeiling, EdgeType.EdgeCode.LeftFloor, ref points))
        {
            return points;
        }

        return new Point[] { new Point(0, 0), new Point(10, 0), new Point(10, source.rows() - 1), new Point(0, source.rows() - 1) };
    }

    /// <summary>
    /// The back wall's fallback is the same left-edge strip as the left wall's.
    /// </summary>
    protected Point[] BackWallPoints()
    {
        Point[] points = new Point[4];
        if(PointsForSurface(EdgeType.EdgeCode.BackCeiling, EdgeType.EdgeCode.BackFloor, ref points))
        {
            return points;
        }
        return new Point[] { new Point(0, 0), new Point(10, 0), new Point(10, source.rows() - 1), new Point(0, source.rows() - 1) };
    }

    protected Point[] RightWallPoints()
    {
        Point[] points = new Point[4];
        if(PointsForSurface(EdgeType.EdgeCode.RightCeiling, EdgeType.EdgeCode.RightFloor, ref points))
        {
            return points;
        }
        // Fallback is an 11-pixel-wide full-height strip at the image's right edge.
        return new Point[] { new Point(source.cols() - 11, 0), new Point(source.cols() - 1, 0), new Point(source.cols() - 1, source.rows() - 1), new Point(source.cols() - 11, source.rows() - 1) };
    }

    /// <summary>
    /// Tries the seam pairs in order: left+right ceiling, then back+left, then back+right; the
    /// first pair for which PointsForSurface returns true wins.
    /// </summary>
    protected Point[] CeilingPoints()
    {
        Point[] pts = new Point[4];

        if(PointsForSurface(EdgeType.EdgeCode.LeftCeiling, EdgeType.EdgeCode.RightCeiling, ref pts))
        {
            return pts;
        }
        else if (PointsForSurface(EdgeType.EdgeCode.BackCeiling, EdgeType.EdgeCode.LeftCeiling, ref pts))
        {
            return pts;
        }
        else if (PointsForSurface(EdgeType.EdgeCode.BackCeiling, EdgeType.EdgeCode.RightCeiling, ref pts))
        {
            return pts;
        }

        // Fallback is an 11-row strip along the top of the image.
        return new Point[]
        {
            new Point(0, 0), new Point(source.cols() - 1, 0), new Point(source.cols() - 1, 10), new Point(0, 10)
        };
    }

    /// <summary>
    /// Same pair order as CeilingPoints, using floor seams; the fallback is the bottom 11 rows.
    /// </summary>
    protected Point[] FloorPoints()
    {
        Point[] pts = new Point[4];

        if(PointsForSurface(EdgeType.EdgeCode.LeftFloor, EdgeType.EdgeCode.RightFloor, ref pts))
        {
            return pts;
        }
        else if (PointsForSurface(EdgeType.EdgeCode.BackFloor, EdgeType.EdgeCode.LeftFloor, ref pts))
        {
            return pts;
        }
        else if (PointsForSurface(EdgeType.EdgeCode.BackFloor, EdgeType.EdgeCode.RightFloor, ref pts))
        {
            return pts;
        }

        return new Point[] { new Point(0, source.rows() - 11), new Point(source.cols() - 1, source.rows() - 11), new Point(source.cols() - 1, source.rows() - 1), new Point(0, source.rows() - 1) };
    }

    /// <summary>
    /// Fills pts with seamOne's segment endpoints at indices 0-1 and seamTwo's at 2-3, then rounds,
    /// orders and clips them. On failure pts may be partly overwritten, but callers only use it
    /// after a true result.
    /// </summary>
    protected bool PointsForSurface(EdgeType.EdgeCode seamOne, EdgeType.EdgeCode seamTwo, ref Point[] pts)
    { 
        if(!proxies.ContainsKey(seamOne) || !proxies.ContainsKey(seamTwo))
        {
            return false;
        }

        var seg = new LineSegment();
        // The same segment object is reused for both seams; its endpoints are copied into new
        // Points before the second call overwrites it.
        if(proxies[seamOne].EdgeToImageSpaceSegment(ref seg, SourceDims))
        {
            pts[0] = new Point(seg.Pt1.x, seg.Pt1.y);
            pts[1] = new Point(seg.Pt2.x, seg.Pt2.y);
        }
        else
        {
            return false;
        }

        if (proxies[seamTwo].EdgeToImageSpaceSegment(ref seg, SourceDims))
        {
            pts[2] = new Point(seg.Pt1.x, seg.Pt1.y);
            pts[3] = new Point(seg.Pt2.x, seg.Pt2.y);
        }
        else
        {
            return false;
        }

        // Point is a reference type here, so assigning through the loop variable rounds the stored
        // points in place, e.g. (12.6, 4.4) becomes (13, 4).
        foreach (var pt in pts)
        {
            pt.x = Mathf.RoundToInt((float)pt.x);
            pt.y = Mathf.RoundToInt((float)pt.y);
        }

        ReorderPoints(ref pts);
        // The result is FilterSurfacePoints' return value, which is true only when at least one
        // quad edge was reported as intersecting the image rectangle; otherwise the caller moves
        // on to its next pair or fallback.
        return FilterSurfacePoints(ref pts);
    }

    protected void ReorderPoints(ref Point[] pts)
    {
        CVUtils.ClockwiseifyQuad(ref pts);
    }

    /// <summary>
    /// Clips the quad's edges against the image rectangle, pulls any corner left outside onto the
    /// nearest image corner, then repairs duplicates and restores the order.
    /// </summary>
    protected bool FilterSurfacePoints(ref Point[] pts)
    {
        bool fixesPerformed = false;
        Point[] filteredPts = new Point[4];
        for(int i = 0; i < 4; i++)
        {
            filteredPts[i] = new Point(pts[i].x, pts[i].y);
        }

        // Edges are read from the unmodified pts, and each corner belongs to two edges, so when
        // both edges are clipped the later edge's endpoint wins; edge 3-0 is the last to write
        // index 0.
        for(int i = 0; i < 4; i++)
        {
            Point a = pts[i];
            Point b = pts[(i + 1) % 4];
            Point newA = new Point();
            Point newB = new Point();
            if (CVUtils.IntersectLineWithQuad(a, b, SourceRectPoints, ref newA, ref newB))
            {
                filteredPts[i] = newA;
                filteredPts[(i + 1) % 4] = newB;
                fixesPerformed = true;
            }
        }

        pts = filteredPts;

        // Snapping example: for 640x480, corner (-50,200) is about 206 from (0,0) and 283 from
        // (0,479), so it moves to (0,0).
        if (fixesPerformed)
        {
            for (int i = 0; i < 4; i++)
            {
                if (!CVUtils.IsPointInPoly(pts[i], SourceBorderRectPoints))
                {
                    double dist = double.MaxValue;
                    int ptToMove = -1;
                    for (int p = 0; p < 4; p++)
                    {
                        double curDist = PointExtension.magnitude(pts[i].minus(SourceRectPoints[p]));
                        if (curDist < dist)
                        {
                            dist = curDist;
                            ptToMove = p;
                        }
                    }
                    if (ptToMove >= 0)
                    {
                        pts[i].x = SourceRectPoints[ptToMove].x;
                        pts[i].y = SourceRectPoints[ptToMove].y;
                    }
                }
            }
            // Snapping two corners to the same image corner can create duplicates, so that is
            // repaired before the points are ordered again.
            FindAndFixCoincidentPoints(ref pts);
            ReorderPoints(ref pts);
        }

        return fixesPerformed;
    }

    /// <summary>
    /// Repairs only the first pair of identical corners found: the later one of the pair is
    /// replaced by the mirror image of the last remaining corner across the line through the
    /// duplicate and the other remaining corner, then clamped into the image.
    /// </summary>
    protected void FindAndFixCoincidentPoints(ref Point[] pts)
    {
        bool foundAndFixed = false;
        for (int outer = 0; outer < 4; outer++)
        {
            for (int inner = outer + 1; inner < 4; inner++)
            {
                if (pts[inner].x == pts[outer].x && pts[inner].y == pts[outer].y)
                {
                    int outerIndex = -1;
                    int innerIndex = -1;
                    for (int vertex = 0; vertex < 4; vertex++)
                    {
                        if (vertex == inner || vertex == outer)
                        {
                            continue;
                        }
                        else if (outerIndex < 0)
                        {
                            outerIndex = vertex;
                        }
                        else
                        {
                            innerIndex = vertex;
                            // Example: duplicate at (0,0) with the other corners (100,100) and
                            // (50,20) mirrors (50,20) across the line y=x, giving (20,50).
                            Vector3 v3 =
                                RotatePointAroundLine(
                                    new Vector3((float)pts[inner].x, (float)pts[inner].y, 0.0f),
                                    new Vector3((float)pts[outerIndex].x, (float)pts[outerIndex].y, 0.0f),
                                    new Vector3((float)pts[innerIndex].x, (float)pts[innerIndex].y, 0.0f));

                            // Clamped to 0..cols-1 and 0..rows-1 using the bottom-right image
                            // corner.
                            pts[inner].x = Mathf.Max(0, Mathf.Min(v3.x, (float)SourceRectPoints[2].x));
                            pts[inner].y = Mathf.Max(0, Mathf.Min(v3.y, (float)SourceRectPoints[2].y));
                            foundAndFixed = true;
                            break;
                        }
                    }
                }
                if (foundAndFixed)
                {
                    break;
                }
            }
            if (foundAndFixed)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Mirrors C across the line through A and B: DP1 is the foot of the perpendicular from C, and
    /// turning the perpendicular offset 180 degrees about the line flips its sign, giving 2*DP1 - C
    /// in the image plane.
    /// </summary>
    protected Vector3 RotatePointAroundLine(Vector3 A, Vector3 B, Vector3 C)
    {
        float degrees = 180f; 

        Vector3 DP1 = A + Vector3.Project(C - A, B - A);

        Vector3 BA = (B - A).normalized;
        Vector3 rotatingVector = C - DP1;
        Quaternion rotation = Quaternion.AngleAxis(degrees, BA);

        Vector3 rotated = rotation * rotatingVector;

        return DP1 + rotated;
    }

    /// <summary>
    /// Visibility fractions below 0.1 or above 1.0 are replaced by 1.0, so 0.05 gives 1.0 while 0.5
    /// stays 0.5.
    /// </summary>
    float GetPercentOfSeamVisibleInImage(RoomSeamProxy seam)
    {
        float percentVisible = seam.GetPercentOfSeamVisibleInImage();

        if (percentVisible < 0.1f || percentVisible > 1.0f)
        {
            return 1.0f;
        }

        return percentVisible;
    }

    /// <summary>
    /// Returns (x, y) = (floor/ceiling seam fraction, back seam fraction) for the left and right
    /// walls; the back wall uses BackFloor for x and LeftBack, else RightBack, for y. For other
    /// types, or when a needed seam is missing, it returns (1,1).
    /// </summary>
    public Vector2 VisiblePercentage(SurfaceManager.SurfaceType surfaceType)
    {
        float first = 1.0f;
        float second = 1.0f;

        if(surfaceType == SurfaceManager.SurfaceType.BACKWALL)
        {
            if(!proxies.ContainsKey(EdgeType.EdgeCode.BackFloor) || (!proxies.ContainsKey(EdgeType.EdgeCode.LeftBack) && !proxies.ContainsKey(EdgeType.EdgeCode.RightBack)))
            {
                return Vector2.one;
            }

            second = GetPercentOfSeamVisibleInImage(proxies[EdgeType.EdgeCode.BackFloor]);
            if(proxies.ContainsKey(EdgeType.EdgeCode.LeftBack))
            {
                first = GetPercentOfSeamVisibleInImage(proxies[EdgeType.EdgeCode.LeftBack]);
            }
            else if(proxies.ContainsKey(EdgeType.EdgeCode.RightBack))
            {
                first = GetPercentOfSeamVisibleInImage(proxies[EdgeType.EdgeCode.RightBack]);
            }
        }
        else if(surfaceType == SurfaceManager.SurfaceType.LEFTWALL)
        {
            if(!proxies.ContainsKey(EdgeType.EdgeCode.LeftBack) || (!proxies.ContainsKey(EdgeType.EdgeCode.LeftFloor) && !proxies.ContainsKey(EdgeType.EdgeCode.LeftCeiling)))
            {
                return Vector2.one;
            }
            first = GetPercentOfSeamVisibleInImage(proxies[EdgeType.EdgeCode.LeftBack]);
            if(proxies.ContainsKey(EdgeType.EdgeCode.LeftFloor))
            {
                second = GetPercentOfSeamVisibleInImage(proxies[EdgeType.EdgeCode.LeftFloor]);
            }
            else if(proxies.ContainsKey(EdgeType.EdgeCode.LeftCeiling))
            {
                second = GetPercentOfSeamVisibleInImage(proxies[EdgeType.EdgeCode.LeftCeiling]);
            }
        }
        else if(surfaceType == SurfaceManager.SurfaceType.RIGHTWALL)
        {
            if(!proxies.ContainsKey(EdgeType.EdgeCode.RightBack) || (!proxies.ContainsKey(EdgeType.EdgeCode.RightFloor) && !proxies.ContainsKey(EdgeType.EdgeCode.RightCeiling)))
            {
                return Vector2.one;
            }
            first = GetPercentOfSeamVisibleInImage(proxies[EdgeType.EdgeCode.RightBack]);
            second = 1.0f;
            if (proxies.ContainsKey(EdgeType.EdgeCode.RightFloor))
            {
                second = GetPercentOfSeamVisibleInImage(proxies[EdgeType.EdgeCode.RightFloor]);
            }
            else if(proxies.ContainsKey(EdgeType.EdgeCode.RightCeiling))
            {
                second = GetPercentOfSeamVisibleInImage(proxies[EdgeType.EdgeCode.RightCeiling]);
            }
        }
        // Example: left wall with LeftBack 0.6 and LeftFloor 0.8 gives (0.8, 0.6); the floor seam
        // is used before the ceiling seam when both exist.
        return new Vector2(second, first);
    }
}
