/*
 * Builds the scorers that rate one line segment against eight edge codes, given the image extent
 * as dimensions (x horizontal, y vertical). NewScorer assembles a SeamScorer per code from slope,
 * position and length condition scorers whose bounds are fractions of those dimensions.
 * NewScorerSet adds each code's ConstantScorer from SeamCodeConstantsMap and wraps all the scorers
 * with the segment in a SeamScorerSet, while NewScorecard gives an empty ImageSeam per code. The
 * order of the Codes list is the order the scorers run in, which decides ties in
 * SeamScorerSet.Evaluate.
 */
using System.Collections.Generic;
using UnityEngine;



public class SeamScorerFactory 
{
	/// <summary>
	/// Passed as maxScore to the slope checks and to the weighted position checks; the required
	/// position checks pass 1 instead.
	/// </summary>
	private const float LINE_QUALITY_SCORE = 50.0f;
	private const float LINE_LENGTH_SCORE = 100.0f;

	/// <summary>
	/// Order in which NewScorecard and NewScorerSet visit the codes; a code missing from this list
	/// gets neither a scorecard entry nor a scorer.
	/// </summary>
	private static List<EdgeType.EdgeCode> Codes = new List<EdgeType.EdgeCode> { EdgeType.EdgeCode.BackFloor, EdgeType.EdgeCode.BackCeiling, EdgeType.EdgeCode.LeftBack, EdgeType.EdgeCode.RightBack, EdgeType.EdgeCode.LeftCeiling, EdgeType.EdgeCode.LeftFloor, EdgeType.EdgeCode.RightCeiling, EdgeType.EdgeCode.RightFloor };
	/// <summary>
	/// Every code in Codes has an entry here, so each scorer gets a ConstantScorer, including the
	/// codes whose value is 0.
	/// </summary>
	private static Dictionary<EdgeType.EdgeCode,float> SeamCodeConstantsMap = new Dictionary<EdgeType.EdgeCode, float>{ 
		{EdgeType.EdgeCode.BackFloor, 30f },
		{EdgeType.EdgeCode.BackCeiling, 5f},
		{EdgeType.EdgeCode.LeftBack, 0f},
		{EdgeType.EdgeCode.RightBack, 0f},
		{EdgeType.EdgeCode.LeftCeiling, 0f},
		{EdgeType.EdgeCode.LeftFloor, 15f},
		{EdgeType.EdgeCode.RightCeiling, 0f},
		{EdgeType.EdgeCode.RightFloor, 15f}
	};

	/// <summary>
	/// Each ImageSeam starts with a null segment and score 0, so readers must handle a null Segment
	/// until one is assigned.
	/// </summary>
	public static Dictionary<EdgeType.EdgeCode, ImageSeam> NewScorecard()
	{
		Dictionary<EdgeType.EdgeCode, ImageSeam> r = new Dictionary<EdgeType.EdgeCode, ImageSeam>();
		foreach(EdgeType.EdgeCode code in Codes)
		{
			r.Add(code, new ImageSeam(null, code));
		}
		return r;
	}

	/// <summary>
	/// The null check covers codes that NewScorer has no case for. Every code in Codes has a case,
	/// so the set holds eight scorers.
	/// </summary>
	public static SeamScorerSet NewScorerSet(LineSegment segment, Vector2 dimensions)
	{
		List<SeamScorer> scorers = new List<SeamScorer>();
		foreach(EdgeType.EdgeCode code in Codes)
		{
			SeamScorer scorer = NewScorer(code,dimensions);
			if(scorer != null)
			{
				if(SeamCodeConstantsMap.ContainsKey(code))
				{
					scorer.AddScoreCondition(new ConstantScorer(SeamCodeConstantsMap[code]));
				}
				scorers.Add(scorer);
			}
		}
		return new SeamScorerSet(segment, scorers);
	}

	/// <summary>
	/// Returns null for any code without a case, Unknown included.
	/// </summary>
	public static SeamScorer NewScorer(EdgeType.EdgeCode targetCode, Vector2 dimensions)
	{
		switch(targetCode)
		{
		case EdgeType.EdgeCode.BackCeiling:
			return BackCeilingScorer (dimensions);
		case EdgeType.EdgeCode.BackFloor:
			return BackFloorScorer (dimensions);
		case EdgeType.EdgeCode.LeftBack:
			return LeftBackScorer (dimensions);
		case EdgeType.EdgeCode.RightBack:
			return RightBackScorer (dimensions);
		case EdgeType.EdgeCode.LeftFloor:
			return LeftFloorScorer (dimensions);
		case EdgeType.EdgeCode.LeftCeiling:
			return LeftCeilingScorer (dimensions);
		case EdgeType.EdgeCode.RightFloor:
			return RightFloorScorer (dimensions);
		case EdgeType.EdgeCode.RightCeiling:
			return RightCeilingScorer (dimensions);
		default:
			break;
		}
		return null;
	}

	#region SeamScorer Setups
	
	/// <summary>
	/// Requires a slope within 30° of horizontal, adds two vertical position checks, and bounds the
	/// length by two thirds of the width: for a 600x300 image the bound is 400.
	/// </summary>
	protected static SeamScorer BackFloorScorer(Vector2 dimensions)
	{
			List<AbstractConditionScorer> scoreConditions = new List<AbstractConditionScorer>();
			scoreConditions.Add(HorizontalSlopeDeltaCondition(30));
			scoreConditions.Add(AverageVerticalPositionConditionFloorSeam(dimensions));
			scoreConditions.Add(LengthCondition(2 * dimensions.x / 3));
			scoreConditions.Add(TopPointVerticalPositionConditionFloorRequirement(dimensions));
			return new SeamScorer(EdgeType.EdgeCode.BackFloor, scoreConditions);
	}

	/// <summary>
	/// Same shape as BackFloorScorer, but uses the ceiling variants of the vertical position
	/// checks.
	/// </summary>
	protected static SeamScorer BackCeilingScorer(Vector2 dimensions)
	{
		List<AbstractConditionScorer> scoreConditions = new List<AbstractConditionScorer>();
		scoreConditions.Add(HorizontalSlopeDeltaCondition(30));
		scoreConditions.Add(AverageVerticalPositionConditionCeilingSeam(dimensions));
		scoreConditions.Add(BottomPointVerticalPositionConditionCeilingRequirement(dimensions));
		scoreConditions.Add(LengthCondition(2 * dimensions.x / 3));
		return new SeamScorer(EdgeType.EdgeCode.BackCeiling, scoreConditions);
	}

	/// <summary>
	/// Requires a slope within 40° of -45°, adds a Left point check on X, and bounds the length by
	/// half the width (300 for width 600).
	/// </summary>
	protected static SeamScorer LeftFloorScorer(Vector2 dimensions)
	{
		List<AbstractConditionScorer> scoreConditions = new List<AbstractConditionScorer>();
		scoreConditions.Add(UpwardSlopeCondition(40f));
		scoreConditions.Add(LeftStartPositionCondition(dimensions));
		scoreConditions.Add(LengthCondition(dimensions.x / 2));
		scoreConditions.Add(AverageVerticalPositionConditionFloorSeam(dimensions));
		scoreConditions.Add(TopPointVerticalPositionConditionFloorRequirement(dimensions));
		return new SeamScorer(EdgeType.EdgeCode.LeftFloor, scoreConditions);
	}

	/// <summary>
	/// Mirrors LeftFloorScorer, with a +45° target and a Right point check paired with
	/// dimensions.x.
	/// </summary>
	protected static SeamScorer RightFloorScorer(Vector2 dimensions)
	{
		List<AbstractConditionScorer> scoreConditions = new List<AbstractConditionScorer>();
		scoreConditions.Add(DownwardSlopeCondition(40f));
		scoreConditions.Add(RightEndPositionCondition(dimensions));
		scoreConditions.Add(LengthCondition(dimensions.x / 2));
		scoreConditions.Add(AverageVerticalPositionConditionFloorSeam(dimensions));
		scoreConditions.Add(TopPointVerticalPositionConditionFloorRequirement(dimensions));
		return new SeamScorer(EdgeType.EdgeCode.RightFloor, scoreConditions);
	}

	/// <summary>
	/// Requires a slope within 20° of 90°. It adds two checks on the average X (one weighted, one
	/// required with maxScore 1), weighted Top and Bottom checks on Y, and a length bound of two
	/// thirds of the height.
	/// </summary>
	protected static SeamScorer LeftBackScorer(Vector2 dimensions)
	{
		List<AbstractConditionScorer> scoreConditions = new List<AbstractConditionScorer>();
		scoreConditions.Add(VerticalSlopeDeltaCondition(20));
		scoreConditions.Add(AverageHorizontalLeftPositionCondition(dimensions));
		scoreConditions.Add(RequiredHorizontalLeftPositionCondition(dimensions));
		scoreConditions.Add(TopEndPositionCondition(dimensions));
		scoreConditions.Add(BottomEndPositionCondition(dimensions));
		scoreConditions.Add(LengthCondition(2 * dimensions.y / 3));
		return new SeamScorer(EdgeType.EdgeCode.LeftBack, scoreConditions);
	}

	/// <summary>
	/// Identical to LeftBackScorer except that both X checks use the right-hand variants.
	/// </summary>
	protected static SeamScorer RightBackScorer(Vector2 dimensions)
	{
		List<AbstractConditionScorer> scoreConditions = new List<AbstractConditionScorer>();
		scoreConditions.Add(VerticalSlopeDeltaCondition(20));
		scoreConditions.Add(AverageHorizontalRightPositionCondition(dimensions));
		scoreConditions.Add(RequiredHorizontalRightPositionCondition(dimensions));
		scoreConditions.Add(TopEndPositionCondition(dimensions));
		scoreConditions.Add(BottomEndPositionCondition(dimensions));
		scoreConditions.Add(LengthCondition(2 * dimensions.y / 3));
		return new SeamScorer(EdgeType.EdgeCode.RightBack, scoreConditions);
	}

	/// <summary>
	/// Requires a slope within 40° of +45° with a Left point check, plus the two ceiling position
	/// checks and half the width as the length bound.
	/// </summary>
	protected static SeamScorer LeftCeilingScorer(Vector2 dimensions)
	{
		List<AbstractConditionScorer> scoreConditions = new List<AbstractConditionScorer>();
		scoreConditions.Add(DownwardSlopeCondition(40f));
		scoreConditions.Add(LeftStartPositionCondition(dimensions));
		scoreConditions.Add(BottomPointVerticalPositionConditionCeilingRequirement(dimensions));
		scoreConditions.Add(LengthCondition(dimensions.x / 2));
		scoreConditions.Add(AverageVerticalPositionConditionCeilingSeam(dimensions));
		return new SeamScorer(EdgeType.EdgeCode.LeftCeiling, scoreConditions);
	}

	/// <summary>
	/// Requires a slope within 40° of -45° with a Right point check; otherwise matches
	/// LeftCeilingScorer.
	/// </summary>
	protected static SeamScorer RightCeilingScorer(Vector2 dimensions)
	{
		List<AbstractConditionScorer> scoreConditions = new List<AbstractConditionScorer>();
		scoreConditions.Add(UpwardSlopeCondition(40f));
		scoreConditions.Add(RightEndPositionCondition(dimensions));
		scoreConditions.Add(BottomPointVerticalPositionConditionCeilingRequirement(dimensions));
		scoreConditions.Add(LengthCondition(dimensions.x / 2));
		scoreConditions.Add(AverageVerticalPositionConditionCeilingSeam(dimensions));
		return new SeamScorer(EdgeType.EdgeCode.RightCeiling, scoreConditions);
	}
	#endregion

	#region Condition Factories
	/// <summary>
	/// maxLength goes in as the third argument, after the two score constants.
	/// </summary>
	protected static LengthConditionScorer LengthCondition(float maxLength)
	{
		return new LengthConditionScorer (LINE_LENGTH_SCORE, LINE_QUALITY_SCORE, maxLength);
	}

	/// <summary>
	/// All four slope factories pass isRequirement true, so a segment further than delta degrees
	/// from the target makes MakeScore return -1. The targets are 0° here, then 90°, 45° and -45°
	/// below.
	/// </summary>
	protected static SlopeConditionScorer HorizontalSlopeDeltaCondition(float delta)
	{
		return new SlopeConditionScorer(LINE_QUALITY_SCORE, true, delta, 0f);
	}

	protected static SlopeConditionScorer VerticalSlopeDeltaCondition(float delta)
	{
		return new SlopeConditionScorer(LINE_QUALITY_SCORE, true, delta, 90f);
	}

	protected static SlopeConditionScorer DownwardSlopeCondition(float tolerance)
	{
		return new SlopeConditionScorer (LINE_QUALITY_SCORE, true, tolerance, 45f);
	}

	protected static SlopeConditionScorer UpwardSlopeCondition(float tolerance)
	{
		return new SlopeConditionScorer (LINE_QUALITY_SCORE, true, tolerance, -45f);
	}

	/// <summary>
	/// Worked numbers for width 600: the third argument is 300 and the last is 300 - 200 = 100; the
	/// right-hand variant gets 300 + 200 = 500.
	/// </summary>
	protected static PositionConditionScorer AverageHorizontalLeftPositionCondition(Vector2 dimensions)
	{
		return new PositionConditionScorer (LINE_QUALITY_SCORE, false, dimensions.x / 2, PhotoMatchEnums.Dimension.X, PhotoMatchEnums.PointType.Average, ((dimensions.x / 2) - (dimensions.x / 3)));
	}

	/// <summary>
	/// Required counterpart with maxScore 1 and a last argument of 0; the right-hand one uses
	/// dimensions.x instead.
	/// </summary>
	protected static PositionConditionScorer RequiredHorizontalLeftPositionCondition(Vector2 dimensions)
	{
		return new PositionConditionScorer (1f, true, dimensions.x / 2, PhotoMatchEnums.Dimension.X, PhotoMatchEnums.PointType.Average, 0f);
	}

	protected static PositionConditionScorer AverageHorizontalRightPositionCondition(Vector2 dimensions)
	{
		return new PositionConditionScorer (LINE_QUALITY_SCORE, false, dimensions.x / 2, PhotoMatchEnums.Dimension.X, PhotoMatchEnums.PointType.Average, dimensions.x / 2 + dimensions.x / 3);
				
	}

	protected static PositionConditionScorer RequiredHorizontalRightPositionCondition(Vector2 dimensions)
	{
		return new PositionConditionScorer (1f, true, dimensions.x / 2, PhotoMatchEnums.Dimension.X, PhotoMatchEnums.PointType.Average, dimensions.x);
	}

	/// <summary>
	/// For height 300, the third argument is 200 and the last is 300 - 100 + 1 = 201; the ceiling
	/// variant below gets 100 - 1 = 99.
	/// </summary>
	protected static PositionConditionScorer AverageVerticalPositionConditionFloorSeam(Vector2 dimensions)
	{
		return new PositionConditionScorer (LINE_QUALITY_SCORE, true, (2 * dimensions.y / 3), PhotoMatchEnums.Dimension.Y, PhotoMatchEnums.PointType.Average, dimensions.y - (dimensions.y / 3) + 1);
	}

	protected static PositionConditionScorer AverageVerticalPositionConditionCeilingSeam(Vector2 dimensions)
	{
		return new PositionConditionScorer (LINE_QUALITY_SCORE, true, (2 * dimensions.y / 3), PhotoMatchEnums.Dimension.Y, PhotoMatchEnums.PointType.Average, dimensions.y / 3 - 1);
	}

	/// <summary>
	/// Required Bottom and Top point checks with maxScore 1; the last argument is 0 for the ceiling
	/// variant and the full height for the floor variant.
	/// </summary>
	protected static PositionConditionScorer BottomPointVerticalPositionConditionCeilingRequirement(Vector2 dimensions)
	{
		return new PositionConditionScorer (1f, true, (2 * dimensions.y / 3), PhotoMatchEnums.Dimension.Y, PhotoMatchEnums.PointType.Bottom, 0);
	}

	protected static PositionConditionScorer TopPointVerticalPositionConditionFloorRequirement(Vector2 dimensions)
	{
		return new PositionConditionScorer (1f, true, (2 * dimensions.y / 3), PhotoMatchEnums.Dimension.Y, PhotoMatchEnums.PointType.Top, dimensions.y);
	}

	protected static PositionConditionScorer LeftStartPositionCondition(Vector2 dimensions)
	{
		// For width 600 the third argument is 299; Left is paired with 0, and Right with
		// dimensions.x.
		return new PositionConditionScorer (LINE_QUALITY_SCORE, true, (dimensions.x / 2) - 1, PhotoMatchEnums.Dimension.X, PhotoMatchEnums.PointType.Left, 0f);
	}

	protected static PositionConditionScorer RightEndPositionCondition(Vector2 dimensions)
	{
		return new PositionConditionScorer (LINE_QUALITY_SCORE, true, (dimensions.x / 2) - 1, PhotoMatchEnums.Dimension.X, PhotoMatchEnums.PointType.Right, dimensions.x);
	}

	protected static PositionConditionScorer TopEndPositionCondition(Vector2 dimensions)
	{
		// Weighted Y checks: Top takes y/3 and 0, and Bottom takes y/2 and the full height, so for
		// height 300 the bounds are 100 and 150.
		return new PositionConditionScorer (LINE_QUALITY_SCORE, false, (dimensions.y / 3), PhotoMatchEnums.Dimension.Y, PhotoMatchEnums.PointType.Top, 0f);
	}

	protected static PositionConditionScorer BottomEndPositionCondition(Vector2 dimensions)
	{
		return new PositionConditionScorer(LINE_QUALITY_SCORE, false, (dimensions.y / 2), PhotoMatchEnums.Dimension.Y, PhotoMatchEnums.PointType.Bottom, dimensions.y);
	}
	#endregion
}
