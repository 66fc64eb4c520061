/*
 * Scores a segment by how far its direction is from targetSlope degrees. It builds a 100-unit
 * reference segment starting at the segment's Pt1 and measures the angle between the two with
 * LineSegment.AngleBetween.
 */
using System.Collections.Generic;
using UnityEngine;
using OpenCVForUnity;

public class SlopeConditionScorer : AbstractConditionScorer 
{
	public SlopeConditionScorer (float maxScore, bool isRequirement, float maxSlopeDelta, float targetSlope) : 
				base(maxScore, isRequirement)
	{
		this.maxSlopeDelta = maxSlopeDelta;
		this.targetSlope = targetSlope;
	}

	private float maxSlopeDelta;
	private float targetSlope;

	private float evaluatedSlopeDelta;
	private float segmentSlope;
	/// <summary>
	/// The score falls linearly from MaxScore at 0° to 0 at maxSlopeDelta: with 50, a 30° limit and
	/// a 10° delta it is 50 * (1 - 10/30) ≈ 33.3. A required condition past the limit returns -1,
	/// and a non-required one goes negative. The delta is already between 0 and 180, so Abs leaves
	/// it unchanged.
	/// </summary>
	protected override float MakeScore(LineSegment segment,List<LineSegment> allSegments,bool dbg = false)
	{
		LineSegment target = TargetSegment (segment.Pt1);
		evaluatedSlopeDelta = Mathf.Rad2Deg * LineSegment.AngleBetween (segment, target);
		segmentSlope = segment.Slope;
		if (IsRequirement && Mathf.Abs (evaluatedSlopeDelta) > maxSlopeDelta) {
			return -1;
		} else {
			return MaxScore * (1 - Mathf.Abs (evaluatedSlopeDelta) / maxSlopeDelta);
		}
	}

	/// <summary>
	/// With no point given, the reference starts at (200,200), which is how ToString calls it.
	/// </summary>
	protected LineSegment TargetSegment(Point fromPoint = null)
	{
		if (fromPoint == null) {
			fromPoint = new Point (200, 200);
		}
		Point pt1 = new Point (fromPoint.x, fromPoint.y);
		Point pt2 = new Point (Mathf.Cos (Mathf.Deg2Rad * targetSlope) * 100, Mathf.Sin (Mathf.Deg2Rad * targetSlope) * 100);
		Point pt3 = pt1.plus (pt2);
		return new LineSegment (pt1, pt3, "SlopeCondition:"+targetSlope.ToString());
	}

	public override string ToString ()
	{	
		string baseString = base.ToString ();
		float targetSegSlope=TargetSegment().Slope*Mathf.Rad2Deg;
		float actualSegSlope=segmentSlope*Mathf.Rad2Deg;
		return string.Format ("[SlopeConditionScorer: MaxSlopeDelta={0},TargetSlope={1},EvalSlope={2}, TargetSegSlope={3}, Actual Seg Slope: {4} " + baseString + "]", maxSlopeDelta,targetSlope,evaluatedSlopeDelta,targetSegSlope,actualSegSlope);
	}
}
