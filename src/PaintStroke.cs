/*
 * Holds one stroke as its points and an Add or Subtract type, plus an optional filtered subset of
 * those points.
 */
using System.Collections.Generic;
using OpenCVForUnity;

public class PaintStroke
{
    public enum StrokeType { Add, Subtract };

    public List<Point> AllPoints;

    public StrokeType TypeOfStroke;

    private List<Point> _validPoints;

    private PaintStroke()
    {
        AllPoints = new List<Point>();
        _validPoints = null;
        TypeOfStroke = StrokeType.Add;
    }

    public PaintStroke(List<Point> pts, StrokeType strokeType)
    {
        AllPoints = new List<Point>();
        AllPoints.AddRange(pts);
        _validPoints = null;
        TypeOfStroke = strokeType;
    }

    public List<Point> ValidPoints
    {
        get
        {
            // Until a filtered list is assigned, ValidPoints falls back to AllPoints; the setter
            // copies the points into a new list, so later changes to the caller's list don't show
            // here.
            if (_validPoints == null)
                return AllPoints;
            return _validPoints;
        }
        set
        {
            _validPoints = new List<Point>();
            _validPoints.AddRange(value);
        }
    }
}
