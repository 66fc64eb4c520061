using System;
using OpenCVForUnity;

/// <summary>
/// Vector helpers on OpenCV points, which OpenCV itself does not offer
/// </summary>
public static class PointExtension
{
    /// <summary>
    /// The difference a - b as a new point
    /// </summary>
    public static Point minus(this Point a, Point b)
    {
        return new Point(a.x - b.x, a.y - b.y);
    }

    /// <summary>
    /// The sum a + b as a new point
    /// </summary>
    public static Point plus(this Point a, Point b)
    {
        return new Point(a.x + b.x, a.y + b.y);
    }

    /// <summary>
    /// Length of the point taken as a vector from the origin
    /// </summary>
    public static double magnitude(this Point p)
    {
        return Math.Sqrt(p.x * p.x + p.y * p.y);
    }
}
