using UnityEngine;
using System.Collections.Generic;
using OpenCVForUnity;

/// <summary>
/// Length condition scorer.
/// Scores a line segment depending on its length.  Longer is better.
/// </summary>
public class LengthConditionScorer : AbstractConditionScorer
{
	/// <summary>
	/// The minimum  line length for score > 0)
	/// </summary>
	float minLength;

	/// <summary>
	/// The maximum length for max score
	/// </summary>
	float maxLength;

	/// <summary>
	/// The resultant length.
	/// After the call to ScoreSegment, this value
	/// is set equal to the line's length
	/// </summary>
	float resultantLength;

	/// <summary>
	/// Always built as a non-requirement, so a negative length score never fails RequirementsMet.
	/// </summary>
	public LengthConditionScorer (
		float maxScore,
		float minLength,
		float maxLength) 
		: base ( maxScore, false )
	{
		this.minLength = minLength;
		this.maxLength = maxLength;
	}


	protected override float MakeScore (LineSegment segment, List<LineSegment> allSegments, bool dbg = false)
	{
		resultantLength = (float)segment.Length;

		// Linear ramp from minLength to maxLength. With min 10, max 50 and length 30 this gives
		// 0.5. There is no lower clamp, so lengths under minLength score below zero.
		float finalScore = (resultantLength - minLength) / (maxLength - minLength);
		// Capped at 1 so any length past maxLength earns exactly MaxScore.
		finalScore = Mathf.Min( 1, finalScore );

		return MaxScore * finalScore;
	}

	public override string ToString () {

		string baseStr = base.ToString();

		return string.Format ("[LengthConditionScorer  MinLen={0}, MaxLen={1}" + baseStr + "]", minLength, maxLength);
	}
		
}
