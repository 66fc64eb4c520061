using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Seam scorer.
/// Contains the criteria for which a line segment, determined to be a part of the 
/// final seam, is scored .
/// Seam Scorers are members of Seam Scorer Set and have a Position Scorer, A Slope Scorer, A Length Scorer
/// and Relational Scorers
/// </summary>
public class SeamScorer {

	/// <summary>
	/// Helper set of arbitrary conditions to score a seam
	/// </summary>
	protected List<AbstractConditionScorer> seamScorers;

	/// <summary>
	/// The image seam type for which this is a scorer
	/// </summary>
	protected EdgeType.EdgeCode targetCode;

	public SeamScorer (EdgeType.EdgeCode targetCode,List<AbstractConditionScorer> seamScorers)
	{
		this.targetCode = targetCode;
		// Keeps the caller's list itself, not a copy.
		this.seamScorers = seamScorers;
	}

	public EdgeType.EdgeCode Code {
		get {
			return targetCode;
		}
	}

	public float MaxScore {
		get {
			// Sum of every condition's maximum, recomputed on each read.
			float result = 0;

			foreach( AbstractConditionScorer scorer in seamScorers ) {
				result += scorer.MaxScore;
			}

			return result;
		}
	}

	public float Score {
		get {
			float result = 0;
			
			foreach( AbstractConditionScorer scorer in seamScorers ) {
				// Sums raw scores, including -1 from failed or never-run requirements; 80 and -1
				// give 79. Check RequirementsMet separately.
				result += scorer.Score;
			}
			
			return result;
		}
	}

	public bool RequirementsMet {
		get {
			foreach( AbstractConditionScorer scorer in seamScorers ) {
				if( !scorer.RequirementMet ) {
					return false;
				}
			}

			return true;
		}
	}

	public float NormalizedScore {
		get {
			// A zero total maximum gives 0. Otherwise, for example, 79 out of 200 gives 0.395.
			if( MaxScore > 0 ) {
				return Score / MaxScore;
			} else {
				return 0;
			}
		}
	}

	/// <summary>
	/// Calculates the score of this scorer given the segment.
	/// </summary>
	public void CalculateScore( LineSegment targetSegment, List<LineSegment> allSegments ) {
		foreach( AbstractConditionScorer scorer in seamScorers ) {
			// Every condition is rescored and overwrites its previous result. The debug flag is on
			// only when this scorer targets LeftCeiling.
			scorer.ScoreSegment( targetSegment, allSegments, targetCode == EdgeType.EdgeCode.LeftCeiling );
		}
	}

	public void AddScoreCondition( AbstractConditionScorer condition ) {
		// Adds to the list passed to the constructor, so the caller's list grows too.
		seamScorers.Add( condition );
	}

	public override string ToString ()
	{
		string conditions = "Conditions (";

		foreach( var cond in seamScorers ) {
			conditions += cond.ToString() + ";";
		}

		conditions += ")";

		return string.Format ("[SeamScorer: Code={0}, MaxScore={1}, Score={2}, RequirementsMet={3}, NormalizedScore={4}, TargetSeam={5}] " + conditions,
			Code, 
			MaxScore, Score, RequirementsMet, NormalizedScore, targetCode);
	}
}
