/*
 * Filters a stroke by keeping, in order, each point that ValidatePoint accepts. The base version
 * accepts every point, so subclasses override ValidatePoint to reject points.
 */
using OpenCVForUnity;
using System.Collections.Generic;

public class StrokeFilter
{
    public virtual List<Point> FilterStroke(List<Point> strokeToFilter)
    {
        List<Point> filteredStroke = new List<Point>();
        for (int idx = 0; idx < strokeToFilter.Count; ++idx)
        {
            Point point = strokeToFilter[idx];
            if (ValidatePoint(point))
            {
                filteredStroke.Add(point);
            }
        }
        return filteredStroke;
    }

    public virtual bool ValidatePoint(Point pointToTest)
    {
        return true;
    }
}
