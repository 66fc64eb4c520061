using UnityEngine;
using System.Collections.Generic;
using OpenCVForUnity;

public class MaskBasedStrokeFilter : StrokeFilter {
    public Mat Mask;

	public override List<Point> FilterStroke(List<Point> strokeToFilter)
    {
        // Only the first point is tested. Returning null drops the whole stroke, and an empty
        // stroke passes straight to the base filter.
        if (Mask != null && strokeToFilter.Count > 0)
        {
            Point p = strokeToFilter[0];
            // check if the freaking starter point is in deez bounds.
            if (!ValidatePoint(p))
                return null; // so just don't go through with the stroke
        }

        return base.FilterStroke(strokeToFilter);
    }

    public override bool ValidatePoint(Point pointToTest)
    {
        if (Mask == null)
        {
            Debug.LogWarning("Warning, MaskBasedStrokeFilter is not initialized, but we are validating a point. Shouldn't happen");
            return false; //false by default
        }

        byte[] pixel = new byte[1];
        // Reads one byte at row y, column x after truncating to ints, so the mask is read as
        // single-channel 8-bit. Any nonzero value counts as valid.
        Mask.get((int)pointToTest.y, (int)pointToTest.x, pixel);
        bool inEmptySpace = pixel[0] > 0;
        return inEmptySpace;
    }
}
