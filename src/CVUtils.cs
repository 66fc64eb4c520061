using System;
using System.Collections.Generic;
using OpenCVForUnity;

/// <summary>
/// Plane geometry on OpenCV points: polygons, quads and segments
/// </summary>
public static class CVUtils
{
    /// <summary>
    /// Mean of the points
    /// </summary>
    public static Point AveragePoint(List<Point> pts)
    {
        Point avg = new Point(0.0, 0.0);
        foreach (Point pt in pts)
        {
            avg.x += pt.x;
            avg.y += pt.y;
        }
        if (pts.Count > 0)
        {
            avg.x /= pts.Count;
            avg.y /= pts.Count;
        }
        return avg;
    }

    /// <summary>
    /// Centroid of the area of the polygon; the mean of the points when the polygon has no area
    /// </summary>
    public static Point GetCentroid(List<Point> poly)
    {
        double area = 0;
        double cx = 0;
        double cy = 0;
        for (int i = 0; i < poly.Count; i++)
        {
            Point a = poly[i];
            Point b = poly[(i + 1) % poly.Count];
            double cross = a.x * b.y - b.x * a.y;
            area += cross;
            cx += (a.x + b.x) * cross;
            cy += (a.y + b.y) * cross;
        }
        if (Math.Abs(area) < 1e-9)
        {
            return AveragePoint(poly);
        }
        return new Point(cx / (3 * area), cy / (3 * area));
    }

    /// <summary>
    /// Orders the quad clockwise in image coordinates, starting with its top left point
    /// </summary>
    public static void ClockwiseifyQuad(ref Point[] quad)
    {
        List<Point> pts = new List<Point>(quad);
        pts.Sort(new ClockwisePointComparer(AveragePoint(pts)));

        int first = 0;
        for (int i = 1; i < pts.Count; i++)
        {
            if (pts[i].x + pts[i].y < pts[first].x + pts[first].y)
            {
                first = i;
            }
        }

        Point[] ordered = new Point[pts.Count];
        for (int i = 0; i < pts.Count; i++)
        {
            ordered[i] = pts[(first + i) % pts.Count];
        }
        quad = ordered;
    }

    /// <summary>
    /// Shortest distance between two segments (0 when they cross)
    /// </summary>
    public static double DistSegmentToSegment(Point a1, Point a2, Point b1, Point b2)
    {
        Point hit;
        if (IntersectSegments(a1, a2, b1, b2, out hit))
        {
            return 0;
        }
        return Math.Min(Math.Min(DistPointToSegment(a1, b1, b2), DistPointToSegment(a2, b1, b2)),
                        Math.Min(DistPointToSegment(b1, a1, a2), DistPointToSegment(b2, a1, a2)));
    }

    /// <summary>
    /// Clips the segment p0-p1 to the convex quad. Returns false when no part of it lies
    /// inside; otherwise i1 and i2 are the ends of the part inside, i1 nearest p0
    /// </summary>
    public static bool IntersectLineWithQuad(Point p0, Point p1, Point[] quad, ref Point i1, ref Point i2)
    {
        double orientation = 0;
        for (int i = 0; i < quad.Length; i++)
        {
            orientation += Cross(quad[i], quad[(i + 1) % quad.Length]);
        }
        if (orientation == 0)
        {
            return false;
        }
        double sign = Math.Sign(orientation);

        Point d = p1.minus(p0);
        double tEnter = 0;
        double tLeave = 1;
        for (int i = 0; i < quad.Length; i++)
        {
            Point edge = quad[(i + 1) % quad.Length].minus(quad[i]);
            // inside of this edge where num + t * den >= 0
            double num = sign * Cross(edge, p0.minus(quad[i]));
            double den = sign * Cross(edge, d);
            if (den == 0)
            {
                if (num < 0)
                {
                    return false;
                }
            }
            else if (den > 0)
            {
                tEnter = Math.Max(tEnter, -num / den);
            }
            else
            {
                tLeave = Math.Min(tLeave, -num / den);
            }
        }
        if (tEnter > tLeave)
        {
            return false;
        }

        i1 = new Point(p0.x + tEnter * d.x, p0.y + tEnter * d.y);
        i2 = new Point(p0.x + tLeave * d.x, p0.y + tLeave * d.y);
        return true;
    }

    /// <summary>
    /// Whether the segments a1-a2 and b1-b2 meet; hit is the meeting point.
    /// Parallel segments never meet here.
    /// </summary>
    public static bool IntersectSegments(Point a1, Point a2, Point b1, Point b2, out Point hit)
    {
        hit = new Point();
        Point r = a2.minus(a1);
        Point s = b2.minus(b1);
        double den = Cross(r, s);
        if (den == 0)
        {
            return false;
        }
        Point ab = b1.minus(a1);
        double t = Cross(ab, s) / den;
        double u = Cross(ab, r) / den;
        if (t < 0 || t > 1 || u < 0 || u > 1)
        {
            return false;
        }
        hit = new Point(a1.x + t * r.x, a1.y + t * r.y);
        return true;
    }

    /// <summary>
    /// Whether the closed polygon is convex (and simple); fewer than 3 points count as convex
    /// </summary>
    public static bool IsConvex(List<Point> poly)
    {
        int n = poly.Count;
        if (n < 3)
        {
            return true;
        }

        int turnSign = 0;
        double turning = 0;
        for (int i = 0; i < n; i++)
        {
            Point e0 = poly[(i + 1) % n].minus(poly[i]);
            Point e1 = poly[(i + 2) % n].minus(poly[(i + 1) % n]);
            double cross = Cross(e0, e1);
            if (cross != 0)
            {
                int s = Math.Sign(cross);
                if (turnSign != 0 && s != turnSign)
                {
                    return false;
                }
                turnSign = s;
            }
            turning += Math.Atan2(cross, e0.x * e1.x + e0.y * e1.y);
        }

        // a star also turns one way at every corner, but goes round more than once
        return turnSign == 0 || Math.Abs(Math.Abs(turning) - 2 * Math.PI) < 1e-6;
    }

    /// <summary>
    /// Whether p lies inside the polygon (ray casting)
    /// </summary>
    public static bool IsPointInPoly(Point p, Point[] poly)
    {
        bool inside = false;
        for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
        {
            if ((poly[i].y > p.y) != (poly[j].y > p.y)
                && p.x < poly[i].x + (p.y - poly[i].y) * (poly[j].x - poly[i].x) / (poly[j].y - poly[i].y))
            {
                inside = !inside;
            }
        }
        return inside;
    }

    /// <summary>
    /// The segment between the two endpoints of a and b that lie farthest apart
    /// </summary>
    public static LineSegment MakeLongestSegment(LineSegment a, LineSegment b)
    {
        Point[] ends = new Point[] { a.Pt1, a.Pt2, b.Pt1, b.Pt2 };
        Point from = ends[0];
        Point to = ends[1];
        double longest = -1;
        for (int i = 0; i < ends.Length; i++)
        {
            for (int j = i + 1; j < ends.Length; j++)
            {
                double length = ends[i].minus(ends[j]).magnitude();
                if (length > longest)
                {
                    longest = length;
                    from = ends[i];
                    to = ends[j];
                }
            }
        }
        return new LineSegment(from, to);
    }

    private static double Cross(Point a, Point b)
    {
        return a.x * b.y - a.y * b.x;
    }

    private static double DistPointToSegment(Point p, Point s1, Point s2)
    {
        Point d = s2.minus(s1);
        double lengthSq = d.x * d.x + d.y * d.y;
        double t = lengthSq == 0 ? 0 : ((p.x - s1.x) * d.x + (p.y - s1.y) * d.y) / lengthSq;
        t = Math.Max(0, Math.Min(1, t));
        return new Point(s1.x + t * d.x - p.x, s1.y + t * d.y - p.y).magnitude();
    }
}
