using System;
using System.Collections.Generic;
using OpenCVForUnity;

/// <summary>
/// Orders points clockwise around a center in image coordinates (y grows downward),
/// starting straight above the center; points at the same angle go nearest first
/// </summary>
public class ClockwisePointComparer : IComparer<Point>
{
    private Point center;

    public ClockwisePointComparer(Point center)
    {
        this.center = center;
    }

    public int Compare(Point a, Point b)
    {
        int byAngle = AngleFromTop(a).CompareTo(AngleFromTop(b));
        if (byAngle != 0)
        {
            return byAngle;
        }
        return a.minus(center).magnitude().CompareTo(b.minus(center).magnitude());
    }

    // Clockwise angle from the upward direction, in [0, 2 pi)
    private double AngleFromTop(Point p)
    {
        double angle = Math.Atan2(p.x - center.x, center.y - p.y);
        return angle < 0 ? angle + 2 * Math.PI : angle;
    }
}
