using System.Collections.Generic;

/// <summary>
/// Constant condition scorer.
/// Gives every segment the same score, a fixed bias towards one seam code.
/// </summary>
public class ConstantScorer : AbstractConditionScorer
{
	public ConstantScorer (float score) : base (score, false)
	{
	}

	protected override float MakeScore (LineSegment segment, List<LineSegment> allSegments, bool dbg = false)
	{
		return MaxScore;
	}

	public override string ToString ()
	{
		return "[ConstantScorer " + base.ToString () + "]";
	}
}
