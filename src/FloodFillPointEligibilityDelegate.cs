/*
 * Decides whether an image point may join a stroke by reading single pixels from two OpenCV
 * matrices: the mask must be non-zero at that point and the flood-fill matrix must be zero there.
 */
using UnityEngine;
using System;

public class FloodFillPointEligibilityDelegate : PointEligibilityDelegate
{
    public OpenCVForUnity.Mat AlreadyFloodFilledMat;
    public OpenCVForUnity.Mat MaskMat;

    public override bool PointIsEligibleForAdditionToStroke(OpenCVForUnity.Point point)
    {
        Singleton<Profiler>.Instance.LogMethodStart(String.Empty);

        // With no flood-fill matrix both flags start true, so every point is accepted; a matrix
        // that is present but disposed leaves both false, so every point is rejected.
        bool pixelIsAlreadyFloodFilled = AlreadyFloodFilledMat == null;
        bool pointIsOverEligibleArea = AlreadyFloodFilledMat == null;
        if(AlreadyFloodFilledMat != null && !AlreadyFloodFilledMat.IsDisposed)
        {
            byte[] array = new byte[4];
            // Mat.get takes the row and then the column, so y comes before x; only the first
            // channel is compared.
            AlreadyFloodFilledMat.get((int)point.y, (int)point.x, array);
            pixelIsAlreadyFloodFilled = array[0] == 0;
            pointIsOverEligibleArea = PointIsOverEligibleArea(point);

            Singleton<Profiler>.Instance.LogMethodEnd(String.Empty);
        }


        return pointIsOverEligibleArea && pixelIsAlreadyFloodFilled;
    }

    public override bool PointIsOverEligibleArea (OpenCVForUnity.Point point)
    {
        Singleton<Profiler>.Instance.LogMethodStart(String.Empty);

        byte[] substrateGeometryPixelValue = new byte[4];

        bool isoverEligibleMask = false;

        if(!MaskMat.IsDisposed)
        {
            MaskMat.get((int)point.y, (int)point.x, substrateGeometryPixelValue);
            isoverEligibleMask = substrateGeometryPixelValue[0] > 0;
        }

        Singleton<Profiler>.Instance.LogMethodEnd(String.Empty);

        return isoverEligibleMask;
    }
}
