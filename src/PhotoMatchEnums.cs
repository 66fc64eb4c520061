/// <summary>
/// Groups the enums that choose an axis or a segment endpoint.
/// </summary>
public class PhotoMatchEnums
{
	public enum Dimension {X, Y};

	public enum PointType {Top, Bottom, Average, Left, Right};

	public enum PointSelector {TopY, BottomY, RightX, LeftX};
}
