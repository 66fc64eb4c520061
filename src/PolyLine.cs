using System;
using System.Collections.Generic;
using OpenCVForUnity;

/// <summary>
/// An editable closed outline of points with at most one selected point
/// </summary>
public class PolyLine
{
    private List<Point> points;
    private int selectedIndex = -1;

    public PolyLine()
    {
        points = new List<Point>();
    }

    public PolyLine(List<Point> pts)
    {
        points = pts ?? new List<Point>();
    }

    /// <summary>
    /// The outline's points; setting null empties the outline. Setting clears the selection.
    /// </summary>
    public List<Point> Points
    {
        get { return points; }
        set
        {
            points = value ?? new List<Point>();
            selectedIndex = -1;
        }
    }

    /// <summary>
    /// Index of the selected point, -1 when none is selected
    /// </summary>
    public int SelectedIndex
    {
        get { return selectedIndex; }
        set { selectedIndex = (value >= 0 && value < points.Count) ? value : -1; }
    }

    public Point SelectedPoint
    {
        get { return HasSelected() ? points[selectedIndex] : null; }
    }

    public List<Point> CopyPoints()
    {
        List<Point> copy = new List<Point>(points.Count);
        foreach (Point pt in points)
        {
            copy.Add(new Point(pt.x, pt.y));
        }
        return copy;
    }

    public Point GetCentroid()
    {
        return CVUtils.GetCentroid(points);
    }

    public bool HasSelected()
    {
        return selectedIndex >= 0 && selectedIndex < points.Count;
    }

    public void Select(int i)
    {
        SelectedIndex = i;
    }

    public void UnSelect()
    {
        selectedIndex = -1;
    }

    /// <summary>
    /// Selects the point nearest p if it lies within maxDist of p
    /// </summary>
    public bool SetSelected(Point p, double maxDist)
    {
        selectedIndex = -1;
        double nearest = maxDist;
        for (int i = 0; i < points.Count; i++)
        {
            double dist = points[i].minus(p).magnitude();
            if (dist <= nearest)
            {
                nearest = dist;
                selectedIndex = i;
            }
        }
        return selectedIndex >= 0;
    }

    /// <summary>
    /// Moves the selected point to p
    /// </summary>
    public bool MoveSelected(Point p)
    {
        if (!HasSelected())
        {
            return false;
        }
        points[selectedIndex] = new Point(p.x, p.y);
        return true;
    }

    public void RemoveSelected()
    {
        if (HasSelected())
        {
            points.RemoveAt(selectedIndex);
        }
        selectedIndex = -1;
    }

    /// <summary>
    /// Adds p at the end of the outline while it has fewer than 3 points, or when p lies
    /// within minDist of the closing edge (from the last point back to the first)
    /// </summary>
    public bool AddPoint(Point p, double minDist, bool select)
    {
        if (points.Count >= 3 && DistToSegment(p, points[points.Count - 1], points[0]) > minDist)
        {
            return false;
        }
        InsertPointAt(p, points.Count, select);
        return true;
    }

    public void AddToBack(Point p)
    {
        points.Add(p);
    }

    public void AddToFront(Point p)
    {
        points.Insert(0, p);
        if (selectedIndex >= 0)
        {
            selectedIndex++;
        }
    }

    public void InsertPointAt(Point p, int index, bool select)
    {
        index = Math.Max(0, Math.Min(points.Count, index));
        points.Insert(index, p);
        if (select)
        {
            selectedIndex = index;
        }
        else if (selectedIndex >= index)
        {
            selectedIndex++;
        }
    }

    /// <summary>
    /// Indices of the two points nearest p, the lower index first
    /// </summary>
    public bool TwoClosestPointsTo(Point p, ref int first, ref int second)
    {
        if (points.Count < 2)
        {
            return false;
        }
        int nearest = -1;
        int next = -1;
        for (int i = 0; i < points.Count; i++)
        {
            double dist = points[i].minus(p).magnitude();
            if (nearest < 0 || dist < points[nearest].minus(p).magnitude())
            {
                next = nearest;
                nearest = i;
            }
            else if (next < 0 || dist < points[next].minus(p).magnitude())
            {
                next = i;
            }
        }
        first = Math.Min(nearest, next);
        second = Math.Max(nearest, next);
        return true;
    }

    /// <summary>
    /// Distance from the selected point to the nearer of its two neighbours on the outline
    /// </summary>
    public double DistanceFromSelectedToNearestNeighbor()
    {
        if (!HasSelected() || points.Count < 2)
        {
            return double.MaxValue;
        }
        Point selected = points[selectedIndex];
        Point before = points[(selectedIndex + points.Count - 1) % points.Count];
        Point after = points[(selectedIndex + 1) % points.Count];
        return Math.Min(selected.minus(before).magnitude(), selected.minus(after).magnitude());
    }

    private static double DistToSegment(Point p, Point s1, Point s2)
    {
        return CVUtils.DistSegmentToSegment(p, p, s1, s2);
    }
}
