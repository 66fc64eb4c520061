using UnityEngine;
using System.Collections.Generic;
using OpenCVForUnity;

public abstract class AbstractConditionScorer
{
	protected float maxScore;
	protected bool isRequirement;

	/// <summary>
	/// Starts at -1 so a requirement scorer reports RequirementMet false, and Score reads -1, until
	/// ScoreSegment has run once.
	/// </summary>
	protected float currentScore = -1;
	protected abstract float MakeScore( LineSegment segment, List<LineSegment> allSegments, bool dbg = false );

	protected AbstractConditionScorer( float maxScore, bool isRequirement )
	{
		this.maxScore = maxScore;
		this.isRequirement = isRequirement;
	}

	/// <summary>		
	/// Gets the maximum score that this scorer can produce
	/// </summary>		
	public float MaxScore {
		get {
			return maxScore;
		}
	}


	/// <summary>		
	/// Gets the score that this scorer produced for the last call to ScoreSegment
	/// </summary>		
	public float Score {
		get {
			return currentScore;
		}
	}

	/// <summary>
	/// If this scorer is a requirement and the match score is negative (-1),
	/// then this segment fails the threshold constraint
	/// </summary>
	public bool IsRequirement {
		get {
			return isRequirement;
		}
	}

	/// <summary>
	/// Gets whether this scorer conditions have been met
	/// </summary>
	/// <value><c>true</c> if requirement met; otherwise, <c>false</c>.</value>
	public bool RequirementMet {
		get {
			// Any negative score fails a requirement, not only -1. A non-requirement scorer always
			// counts as met, even with a negative score.
			if( isRequirement && currentScore < 0 ) {
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Gets the normalized score (score divided by the maximum score)
	/// </summary>
	/// <value>The normalized score.</value>
	public float NormalizedScore {
		get {
			// A zero or negative maximum yields 0 instead of dividing. The result is not clamped:
			// a score of -1 against a maximum of 100 gives -0.01.
			if( maxScore > 0 ) {
				return currentScore / maxScore;
			} else {
				return 0;
			}
		}
	}

	/// <summary>
	/// Scores the segment.  Sets an internal value for Score 
	/// which is the amount of points this specific condition checker gives the segment
	/// </summary>
	/// <param name="segment">Segment.</param>
	/// <param name="allSegments">In case the condition checker needs to compare the segment to others</param>
	public float ScoreSegment( LineSegment segment, List<LineSegment> allSegments, bool dbg = false )
	{
		// Overwrites the stored score, so Score and RequirementMet always describe the most recent
		// segment only.
		currentScore = MakeScore( segment, allSegments, dbg );
		return currentScore;
	}

	public override string ToString ()
	{
		return string.Format ("[AbstractConditionScorer: MaxScore={0}, Score={1}, IsRequirement={2}, RequirementMet={3}, NormalizedScore={4}]", MaxScore, Score, IsRequirement, RequirementMet, NormalizedScore);
	}
}
