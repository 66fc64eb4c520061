/// <summary>
/// Pairs a line segment with the edge code it is matched to and a settable score; the constructor
/// sets the score to 0, so the field's -1 initializer is never seen after construction.
/// </summary>
public class ImageSeam
{
	private LineSegment segment;

	private EdgeType.EdgeCode code;

	private float score = -1;

	public ImageSeam (LineSegment segment, EdgeType.EdgeCode code)
	{
		this.segment = segment;
		this.code = code;
		score = 0f;
	}

	public float Score {
		get {
			return score;
		}
		set {
			score = value;
		}
	}

	public LineSegment Segment {
		get {
			return segment;
		}
		set {
			segment = value;
		}
	}

	public EdgeType.EdgeCode Code {
		get {
			return code;
		}
		set {
			code = value;
		}
	}

	public override string ToString ()
	{
		return string.Format ("[ImageSeam: Score={0}, Segment={1}, Code={2}]", Score, Segment, Code);
	}
}
