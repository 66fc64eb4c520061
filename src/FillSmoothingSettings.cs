using System;

/// <summary>
/// How a new flood-fill mask is smoothed: kernel sizes and shapes, and the order of dilation and erosion.
/// </summary>
[Serializable]
public class FillSmoothingSettings
{
    public enum KOpType { DILATE, ERODE, DILATE_THEN_ERODE, ERODE_THEN_DILATE, D2_ERODE_THEN_DILATE }
    public enum KType { CROSS, RECT, ELLIPSE }

    public float DilationKernal;
    public float ErosionKernal;
    public KType DilationKernalType = KType.RECT;
    public KType ErosionKernalType = KType.RECT;
    public KOpType OpType = KOpType.DILATE_THEN_ERODE;
}
