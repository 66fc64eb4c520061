/*
 * Scores a segment by how near one chosen coordinate of it lies to a target position. MakeScore
 * reads that coordinate through GetScalar, using the dimension and point type fixed at
 * construction, and stores it in evaluatedPosition. It then scales the score linearly from
 * maxScore at zero distance down to zero at maxDeltaPosition. For a requirement scorer, a distance
 * beyond maxDeltaPosition returns -1, which makes the base class report the requirement as unmet.
 */
using UnityEngine;
using System.Collections.Generic;
using OpenCVForUnity;

public class PositionConditionScorer : AbstractConditionScorer
{
	/// <summary>
	/// Helper.
	/// Given a line segment, returns a 
	/// scalar value that reflects that line's 
	/// position in a particular dimension
	/// 
	/// </summary>
	/// <returns>The scalar.</returns>
	/// <param name="segment">Segment.</param>
	protected float GetScalar( LineSegment segment ) {

		if( dimension == PhotoMatchEnums.Dimension.X ) {
		
			switch (pointType) {
			case PhotoMatchEnums.PointType.Average:
				return (float)(segment.Pt1.x + segment.Pt2.x) / 2;
			// Left and Right take Pt1 and Pt2 as stored, so they depend on the segment's point
			// order, while Top and Bottom below compare the two y values instead.
			case PhotoMatchEnums.PointType.Left:
				return (float)segment.Pt1.x;
			case PhotoMatchEnums.PointType.Right:
				return (float)segment.Pt2.x;
			} 

			// Reached for point types with no X meaning, such as Top or Bottom; float.MaxValue
			// makes the distance huge, so MakeScore returns -1 or a large negative score.
			Debug.LogWarning("Warning: Asking for " + pointType.ToString() + " makes no sense in X dimension!!");
			return float.MaxValue;
		} else {
			switch (pointType) {
			case PhotoMatchEnums.PointType.Average:
				return (float)(segment.Pt1.y + segment.Pt2.y) / 2;
			case PhotoMatchEnums.PointType.Top:
				return (float)(segment.Pt1.y < segment.Pt2.y ? (float)segment.Pt1.y : (float)segment.Pt2.y);
			case PhotoMatchEnums.PointType.Bottom:
				return (float)(segment.Pt1.y > segment.Pt2.y ? (float)segment.Pt1.y : (float)segment.Pt2.y);
			}

			Debug.LogWarning("Warning: Asking for " + pointType.ToString() + " makes no sense in Y dimension!!");
			return float.MaxValue;
		}
	}



	float maxDeltaPosition;

	/// <summary>
	/// The position of a segment that will score the maxScore
	/// </summary>
	float bestScorePosition;

	/// <summary>
	/// The position that was evaluated
	/// </summary>
	float evaluatedPosition ;

	/// <summary>
	/// Gets the evaluated position.
	/// </summary>
	/// <value>The evaluated position.</value>
	public float EvaluatedPosition {
		get {
			return evaluatedPosition;
		}
	}

	PhotoMatchEnums.Dimension dimension;

	PhotoMatchEnums.PointType pointType;

	public PositionConditionScorer( 
		float maxScore, 
		bool isRequirement,
		float maxDeltaPosition, 
		PhotoMatchEnums.Dimension dimension,
		PhotoMatchEnums.PointType pointType,
		float bestScorePosition) 
		: base( maxScore, isRequirement )
	{
		this.maxDeltaPosition = maxDeltaPosition;
		this.bestScorePosition = bestScorePosition;
		this.dimension = dimension;
		this.pointType = pointType;
	}
		
	protected override float MakeScore (LineSegment segment, List<LineSegment> allSegments, bool dbg = false)
	{
		
		evaluatedPosition = GetScalar( segment );
		
		float distance = Mathf.Abs( bestScorePosition - evaluatedPosition );

		if( IsRequirement && distance > maxDeltaPosition ) {
			return -1;
		} else {
			// With bestScorePosition 100, maxDeltaPosition 50 and an evaluated 120, distance is 20
			// and the score is 0.6 × MaxScore; a non-requirement scorer at distance 75 gets -0.5 ×
			// MaxScore.
			return ( 1 - distance / maxDeltaPosition) * MaxScore;
		}
	}


	public override string ToString () {

		string baseStr = base.ToString();

		return string.Format ("[PositionConditionScorer MaxDelta={0}, BestPos={1}, EvalPos={2}, Dimension={3}, PtType={4} " + baseStr + "]", 
			maxDeltaPosition, 
			bestScorePosition, 
			evaluatedPosition,
			dimension,
			pointType);
	}
}
