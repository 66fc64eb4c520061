/*
 * Holds one target segment and the scorers built for it, and picks the edge code whose scorer
 * meets its requirements with the highest NormalizedScore. Call Evaluate before reading BestCode
 * or BestScore.
 */
using System.Collections.Generic;

public class SeamScorerSet 
{
	private List<SeamScorer> scorers;
	private EdgeType.EdgeCode bestCode = EdgeType.EdgeCode.Unknown;
	private float bestScore = -1f;

	private LineSegment targetSegment;

	public SeamScorerSet (LineSegment targetSegment, List<SeamScorer> scorers)
	{
		this.targetSegment = targetSegment;
		this.scorers = scorers;
	}

	public void Evaluate(List<LineSegment> otherSegments)
	{
		// Only the score is reset. If no scorer qualifies, BestScore ends at -1 while BestCode
		// keeps its previous value, which is Unknown before the first call. The strict > lets the
		// earlier scorer win ties.
		bestScore = -1f;
		foreach(SeamScorer scorer in scorers)
		{
			scorer.CalculateScore(targetSegment,otherSegments);
			if(scorer.RequirementsMet && scorer.NormalizedScore > bestScore)
			{
				bestScore = scorer.NormalizedScore;
				bestCode = scorer.Code;
			}
		}
	}

	public EdgeType.EdgeCode BestCode {
		get {
			return bestCode;
		}
	}

	public float BestScore {
		get {
			return bestScore;
		}
	}

	public override string ToString()
	{
		string scorerDebugString = "Scorers (";
		foreach(SeamScorer scorer in scorers)
		{
			scorerDebugString = scorerDebugString + scorer.ToString() + "; ";
		}
		scorerDebugString = scorerDebugString + ")";
		return string.Format("[SeamScorerSet: BestCode={0}, BestScore={1}, " + scorerDebugString + "]",BestCode,BestScore);
	}
}
