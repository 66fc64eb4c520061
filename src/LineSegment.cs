/*
 * Stores a 2D segment as two OpenCV points kept in left-to-right order. The point-taking
 * constructors and every mutator copy coordinates in and finish with RegularizeSegment, which
 * orders the endpoints by x and marks the lazily computed Length stale. Static helpers measure
 * angle and distance between segments, partly through CVUtils. CanMergeSegments applies an angle
 * test, then an intersect-or-near test on padded copies, and MergeSegments or ForceMergeSegments
 * build the joined segment with CVUtils.MakeLongestSegment and a combined id.
 */
using System;
using OpenCVForUnity;
using UnityEngine;

[Serializable]
public class LineSegment
{
	public LineSegment(Point pt1,Point pt2,string id) : this(pt1,pt2)
	{
		Id = id;
	}

	/// <summary>
	/// Copies coordinates into the points created by the parameterless constructor, so the caller's
	/// Point objects are not shared with this segment.
	/// </summary>
	public LineSegment(Point pt1,Point pt2) : this()
	{

		this.pt1.x = pt1.x;
		this.pt1.y = pt1.y;
		this.pt2.x = pt2.x;
		this.pt2.y = pt2.y;
		RegularizeSegment ();
	}

	public string Id = string.Empty;

	/// <summary>
	/// Cached length; -1 means stale, and RegularizeSegment sets it back to -1 after each change.
	/// </summary>
	private double length = -1;
	private Point pt1;
	private Point pt2;
	public LineSegment() {
		pt1 = new Point();
		pt2 = new Point();
	}

	public double Length{
		get
		{
			if(length==-1)
			{
				length =  pt1.minus(pt2).magnitude();
			}
			return length;
		}
	}

	/// <summary>
	/// The getter returns the stored Point itself, so changing its x or y skips RegularizeSegment
	/// and leaves the cached Length in place; the setter copies the coordinates and reorders.
	/// </summary>
	public Point Pt1 {
		get {
			return pt1;
		}
		set {
			pt1.x = value.x;
			pt1.y = value.y;
			RegularizeSegment ();
		}
	}

	public Point Pt2 {
		get {
			return pt2;
		}
		set {
			pt2.x = value.x;
			pt2.y = value.y;
			RegularizeSegment ();
		}
	}

	/// <summary>
	/// Radians of atan2 over Pt1 minus Pt2, or 0 when the x values match. Since Pt1 has the smaller
	/// x, that vector points left: (0,0)-(10,0) gives π and (0,0)-(10,10) gives -3π/4.
	/// </summary>
	public float Slope
	{
		get{
			float s = 0f;
			if (pt1.x != pt2.x) {
				s = Mathf.Atan2 ((float)(pt1.y - pt2.y), (float)(pt1.x - pt2.x));
			}

			return s;
		}
	}

	/// <summary>
	/// Logs and returns 0 for a null argument, returns 0 for crossing segments, and otherwise
	/// returns the distance from CVUtils; the intersection point is not used.
	/// </summary>
	public static double ShortestDistanceBetweenSegments(LineSegment a, LineSegment b)
	{
		OpenCVForUnity.Point pt = new OpenCVForUnity.Point ();
		if (a == null || b == null) {
			Debug.Log ("Being passed a null segment");
			return 0;
		}
		if (CVUtils.IntersectSegments (a.Pt1, a.Pt2, b.Pt1, b.Pt2, out pt)) {
			return 0;
		}
		return CVUtils.DistSegmentToSegment (a.Pt1, a.Pt2, b.Pt1, b.Pt2);
	}

	/// <summary>
	/// Cosine of the angle between the Pt1-to-Pt2 directions; a zero-length segment normalizes to
	/// the zero vector in Unity, giving 0.
	/// </summary>
	public static float Dot(LineSegment a, LineSegment b)
	{
		Vector2 v1 = new Vector2 ((float)(a.Pt2.x - a.Pt1.x), (float)(a.Pt2.y - a.Pt1.y));
		Vector2 v2 = new Vector2((float)(b.Pt2.x-b.Pt1.x),(float)(b.Pt2.y-b.Pt1.y));
		v1.Normalize ();
		v2.Normalize ();
		return Vector2.Dot (v1, v2);
	}

	/// <summary>
	/// A non-negative smallestChoice picks the endpoint pairing (an index into d) directly; a
	/// negative one is replaced with the nearest pairing, so later calls can reuse it.
	/// </summary>
	public static float AngleBetweenDbg(LineSegment a, LineSegment b, ref int smallestChoice)
	{
		if (smallestChoice < 0) {
			double[] d = new double[4];
			d [0] = a.Pt1.minus(b.Pt1).magnitude ();
			d [1] = a.Pt1.minus(b.Pt2).magnitude ();
			d [2] = a.Pt2.minus(b.Pt1).magnitude ();
			d [3] = a.Pt2.minus(b.Pt2).magnitude ();

			int mindex=-1;
			double minsofar = Double.MaxValue;
			for (int i=0; i<4; i++) {
				if (d [i] < minsofar) {
					mindex = i;
					minsofar = d [i];
				}
			}
			smallestChoice = mindex;
		}
		Vector2 v1 = Vector2.one;
		Vector2 v2 = Vector2.one;
		switch (smallestChoice) {
		case 0:
			v1 = new Vector2 ((float)(a.Pt2.x - a.Pt1.x), (float)(a.Pt2.y - a.Pt1.y));
			v2 = new Vector2 ((float)(b.Pt2.x - b.Pt1.x), (float)(b.Pt2.y - b.Pt1.y));
			break;
		case 1:
			v1 = new Vector2 ((float)(a.Pt2.x - a.Pt1.x), (float)(a.Pt2.y - a.Pt1.y));
			v2 = new Vector2 ((float)(b.Pt1.x - b.Pt2.x), (float)(b.Pt1.y - b.Pt2.y));
			break;
		case 2:
			v1 = new Vector2 ((float)(a.Pt1.x - a.Pt2.x), (float)(a.Pt1.y - a.Pt2.y));
			v2 = new Vector2 ((float)(b.Pt2.x - b.Pt1.x), (float)(b.Pt2.y - b.Pt1.y));
			break;
		case 3:
			v1 = new Vector2 ((float)(a.Pt1.x - a.Pt2.x), (float)(a.Pt1.y - a.Pt2.y));
			v2 = new Vector2 ((float)(b.Pt1.x - b.Pt2.x), (float)(b.Pt1.y - b.Pt2.y));
			break;
		default:
			break;
		}
		v1.Normalize ();
		v2.Normalize ();
		float acosAngle = Vector2.Angle (v1,v2);
		return Mathf.Deg2Rad * acosAngle;
	}

	/// <summary>
	/// Points both vectors away from the closest endpoint pair (ties go to the lower index) and
	/// returns Vector2.Angle in radians, from 0 to π. Example: for a (0,0)-(10,0) and b
	/// (10,0)-(20,10), d[2] = 0, v1 = (-10,0) and v2 = (10,10), so the result is 3π/4. Collinear
	/// segments placed end to end give about π.
	/// </summary>
	public static float AngleBetween(LineSegment a, LineSegment b)
	{
		double[] d = new double[4];
		d [0] = a.Pt1.minus(b.Pt1).magnitude ();
		d [1] = a.Pt1.minus(b.Pt2).magnitude ();
		d [2] = a.Pt2.minus(b.Pt1).magnitude ();
		d [3] = a.Pt2.minus(b.Pt2).magnitude ();

		int mindex=-1;
		double minsofar = Double.MaxValue;
		for (int i=0; i<4; i++) {
			if (d [i] < minsofar) {
				mindex = i;
				minsofar = d [i];
			}
		}
		Vector2 v1 = Vector2.one;
		Vector2 v2 = Vector2.one;
		switch (mindex) {
		case 0:
			v1 = new Vector2 ((float)(a.Pt2.x - a.Pt1.x), (float)(a.Pt2.y - a.Pt1.y));
			v2 = new Vector2 ((float)(b.Pt2.x - b.Pt1.x), (float)(b.Pt2.y - b.Pt1.y));
			break;
		case 1:
			v1 = new Vector2 ((float)(a.Pt2.x - a.Pt1.x), (float)(a.Pt2.y - a.Pt1.y));
			v2 = new Vector2 ((float)(b.Pt1.x - b.Pt2.x), (float)(b.Pt1.y - b.Pt2.y));
			break;
		case 2:
			v1 = new Vector2 ((float)(a.Pt1.x - a.Pt2.x), (float)(a.Pt1.y - a.Pt2.y));
			v2 = new Vector2 ((float)(b.Pt2.x - b.Pt1.x), (float)(b.Pt2.y - b.Pt1.y));
			break;
		case 3:
			v1 = new Vector2 ((float)(a.Pt1.x - a.Pt2.x), (float)(a.Pt1.y - a.Pt2.y));
			v2 = new Vector2 ((float)(b.Pt1.x - b.Pt2.x), (float)(b.Pt1.y - b.Pt2.y));
			break;
		default:
			break;
		}
		v1.Normalize ();
		v2.Normalize ();
		float acosAngle = Vector2.Angle (v1,v2);
		return Mathf.Deg2Rad * acosAngle;
	}

	/// <summary>
	/// Orders the endpoints by x. On equal x the ternaries choose pt2 first, so the points swap on
	/// every call. Clearing length here covers all mutators, because each one ends with this call.
	/// </summary>
	private void RegularizeSegment()
	{
		Point pt1prime = pt1.x < pt2.x ? pt1 : pt2;
		Point pt2prime = pt1.x < pt2.x ? pt2 : pt1;
		pt1 = pt1prime;
		pt2 = pt2prime;
		length = -1;
	}

	public void SetPointsFromVector2(Vector2 v1, Vector2 v2)
	{
		pt1.x = v1.x;
		pt1.y = v1.y;
		pt2.x = v2.x;
		pt2.y = v2.y;
		RegularizeSegment ();
	}

	/// <summary>
	/// A delta above Length is clamped to Length - 1: a segment of length 10 shortened by 30 is
	/// shortened by 9 instead, 4.5 per end, leaving length 1.
	/// </summary>
	public void Shorten(float delta)
	{
		if (delta > Length) {
			delta = (float)Length - 1;
		}
		ChangeLength (-delta);
	}

	public void Lengthen(float delta)
	{
		ChangeLength (delta);
	}

	/// <summary>
	/// Moves each end by half of byAmount along the Pt1-to-Pt2 heading, outward when positive and
	/// inward when negative; a zero-length segment has no heading and stays put.
	/// </summary>
	private void ChangeLength(float byAmount)
	{
		Vector2 beginPoint = new Vector2 ((float)pt1.x, (float)pt1.y);
		Vector2 endPoint = new Vector2 ((float)pt2.x, (float)pt2.y);
		Vector2 heading = endPoint - beginPoint;
		heading.Normalize ();
		if (byAmount > 0) {
			beginPoint -= heading * byAmount / 2;
			endPoint += heading * byAmount / 2;
		} else {
			beginPoint += heading * (-byAmount) / 2;;
			endPoint -= heading * (-byAmount) / 2;
		}
		pt1.x = beginPoint.x;
		pt1.y = beginPoint.y;
		pt2.x = endPoint.x;
		pt2.y = endPoint.y;
		RegularizeSegment ();
	}

	public override string ToString ()
	{
		return "[LineSegment] " + this.Id + " (Len=" + Length.ToString () + "; Pt1=" + Pt1.ToString () + "; Pt2=" + Pt2.ToString () + "; Slope=" + Slope.ToString () + ")";
	}

	/// <summary>
	/// Passes only if min(angle, π - angle) is within slopeTolerance (default 1° in radians), so
	/// the direction of either segment does not matter. The padded copies, never a or b themselves,
	/// must then cross or lie within seperationDistanceTolerance. The default overlap of -25
	/// lengthens each copy by 12.5, which is 6.25 per end.
	/// </summary>
	public static bool CanMergeSegments(LineSegment a, LineSegment b, float slopeTolerance=Mathf.Deg2Rad,float seperationDistanceTolerance=5f,float segmentOverlapTolerance=-25f)
	{
		float angle = AngleBetween (a, b);
		if (Math.Min (angle, Mathf.PI - angle) > slopeTolerance) {
			return false;
		}

		LineSegment modifiedA = a;
		LineSegment modifiedB = b;
		if (segmentOverlapTolerance != 0) {
			// -ve tolerance lengthens the segments for overlap testing
			// +ve tolerance shortens the segments for overlap testing

			if (segmentOverlapTolerance < 0) {
				modifiedA = new LineSegment (a.Pt1, a.Pt2);
				modifiedA.Lengthen (-1 * segmentOverlapTolerance / 2);
				modifiedB = new LineSegment (b.Pt1, b.Pt2);
				modifiedB.Lengthen (-1 * segmentOverlapTolerance / 2);
			} else {
				modifiedA = new LineSegment (a.Pt1, a.Pt2);
				modifiedA.Shorten(segmentOverlapTolerance / 2);
				modifiedB = new LineSegment (b.Pt1, b.Pt2);
				modifiedB.Shorten(segmentOverlapTolerance / 2);
			}
		}
		Point ptIntersect;
		if (CVUtils.IntersectSegments (modifiedA.Pt1,modifiedA.Pt2, modifiedB.Pt1, modifiedB.Pt2, out ptIntersect)) {
			return true;
		}
		float dist = (float)CVUtils.DistSegmentToSegment (modifiedA.Pt1, modifiedA.Pt2, modifiedB.Pt1, modifiedB.Pt2);
		if (dist <= seperationDistanceTolerance) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns null when CanMergeSegments refuses; otherwise the merged segment's id is a.Id, a
	/// hyphen, then b.Id.
	/// </summary>
	public static LineSegment MergeSegments(LineSegment a, LineSegment b, float slopeTolerance = Mathf.Deg2Rad, float seperationDistanceTolerance = 5f, float segmentOverlapTolerance = -25f)
	{
		if (LineSegment.CanMergeSegments (a, b, slopeTolerance, seperationDistanceTolerance, segmentOverlapTolerance)) {
			LineSegment merge = CVUtils.MakeLongestSegment(a,b);
			merge.Id = a.Id + "-" + b.Id;
			return merge;
		} else {
			return null;
		}
	}

	public static LineSegment ForceMergeSegments(LineSegment a, LineSegment b)
	{
		LineSegment merge = CVUtils.MakeLongestSegment(a,b);
		merge.Id = a.Id + "-" + b.Id;
		return merge;
	}
}
