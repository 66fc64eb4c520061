using OpenCVForUnity;

/// <summary>
/// Two separate questions: whether a point may join a PaintStroke, and whether it lies over
/// textured image rather than padding or transparency. Subclasses answer both.
/// </summary>
public abstract class PointEligibilityDelegate {

  /// <summary>
  /// Verifies if a point is eligible for addition to a PaintStroke.
  /// </summary>
  /// <returns><c>true</c>, if the Point is eligible for addition to a PaintStroke, <c>false</c> otherwise.</returns>
  /// <param name="point">Point.</param>
  abstract public bool PointIsEligibleForAdditionToStroke(Point point);

  /// <summary>
  /// Verifies if the point is over a part of the image rendered with texture; that is, not over the padding or transparent
  /// area.
  /// </summary>
  /// <returns><c>true</c>, if the Point is over part of the texture image, <c>false</c> otherwise.</returns>
  /// <param name="point">Point.</param>
  abstract public bool PointIsOverEligibleArea(Point point);

} // public class PointEligibilityDelegate
