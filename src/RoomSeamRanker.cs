using UnityEngine;
using System.Collections.Generic;
using OpenCVForUnity;

/// <summary>
/// Room seam ranker.
/// 
/// using the shape, size, abundance and relationships of various line segments determined
/// to be parts of a room's seams, assign those seams to various codes and hand off an image-seamified
/// set of information
/// 
/// </summary>
public class RoomSeamRanker {
	Vector2 imageDims;

	public RoomSeamRanker( Vector2 imageDims ) {
		this.imageDims = imageDims;
	}

	/// <summary>
	/// Main interface to the RoomSeamRanker
	/// Provided a set of possible logical segments, go through each SeamRanker
	/// and it's conditions to see where that segment falls
	/// 
	/// Collect the best image seam for each EdgeCode
	/// </summary>
	/// <returns>The scored seams.</returns>
	/// <param name="segments">Segments.</param>
	public List<ImageSeam> GetScoredSeams( List<LineSegment> segments ) {

		// Keyed by segment, so the same segment appearing twice in the list makes Add throw.
		Dictionary<LineSegment, SeamScorerSet> scorerSet = new Dictionary<LineSegment, SeamScorerSet>();
		foreach( LineSegment segment in segments ) {
			SeamScorerSet score = SeamScorerFactory.NewScorerSet( segment, imageDims );
			// Each set is evaluated against the whole list, including its own segment.
			score.Evaluate( segments );
			scorerSet.Add( segment, score );
		}

		// throw the set of best matches for each line segment
		// into buckets based upon their highest matching code

		Dictionary<EdgeType.EdgeCode, ImageSeam> scorecard = SeamScorerFactory.NewScorecard();

		// Each segment competes only under its single best code. Dictionary order is not
		// guaranteed, so which segment wins a tie is not fixed.
		foreach (KeyValuePair<LineSegment, SeamScorerSet> kvp in scorerSet) {

			EdgeType.EdgeCode code = kvp.Value.BestCode;

			if( code == EdgeType.EdgeCode.Unknown ) {
				Debug.Log("Scorer has no best code: " + kvp.Key.ToString() );
				continue;
			}

			// Relies on NewScorecard having an entry for every code BestCode can return; a missing
			// key throws. A strictly greater score is needed to replace the current holder.
			if( scorecard[code].Score < kvp.Value.BestScore ) {
				scorecard[code].Score = kvp.Value.BestScore;
				scorecard[code].Segment = kvp.Key;
			}
		}

		scorecard = RationalizeScorecard (scorecard);

		List<ImageSeam> result = new List<ImageSeam> ();

		foreach (KeyValuePair<EdgeType.EdgeCode, ImageSeam> kvp in scorecard) {

			if (kvp.Value.Score >= 0 && kvp.Value.Segment != null) {
				result.Add( kvp.Value );
			}
		}

		return result;
	}

	/// <summary>
	/// Sometimes there are extra sateisfied edge conditions that would comprimise the final category of room the engine decides on
	/// but were meant for a different image
	/// 
	/// For instance, if an image only shows left corner left floor and right corner right floor, then
	/// the left floor and right floor by coincidence are both parallel and straight and continue all the way
	/// to the middle of the image...the rank(ers) will identify both as being a back floor.  
	/// 
	/// Prior to selecting a best floor, if we find that we have a left and a right floor but no back floor,
	/// pick the higher score floor and move it into the back floor category
	/// 
	/// There is a possibility that it was actually a back floor meaning that there is a missing left or right corner, but
	/// in this app, users are instructed not to do that
	/// </summary>
	/// <returns>The scorecard.</returns>
	/// <param name="scorecard">Scorecard.</param>
	protected Dictionary<EdgeType.EdgeCode, ImageSeam> RationalizeScorecard( Dictionary<EdgeType.EdgeCode, ImageSeam> scorecard ) {
		// Drops unfilled and negative entries first, so an empty BackFloor slot does not count as
		// present.
		Dictionary<EdgeType.EdgeCode, ImageSeam> finalized = new Dictionary<EdgeType.EdgeCode, ImageSeam> ();
		foreach (KeyValuePair<EdgeType.EdgeCode, ImageSeam> kvp in scorecard) {
			if (kvp.Value.Score >= 0 && kvp.Value.Segment != null) {
				finalized.Add (kvp.Key, kvp.Value);
			}
		}


		if (finalized.ContainsKey (EdgeType.EdgeCode.LeftFloor)
			&& finalized.ContainsKey (EdgeType.EdgeCode.RightFloor)
			&& !finalized.ContainsKey (EdgeType.EdgeCode.BackFloor)) {

			// On equal scores RightFloor is the one moved.
			EdgeType.EdgeCode key = finalized[EdgeType.EdgeCode.LeftFloor].Score > finalized[EdgeType.EdgeCode.RightFloor].Score
				? EdgeType.EdgeCode.LeftFloor
				: EdgeType.EdgeCode.RightFloor;

			// ImageSeam is a reference type, since its members are assigned through the dictionary
			// indexer above. This changes the code on the very object the input scorecard holds.
			ImageSeam copiedScore = finalized[key];
			copiedScore.Code = EdgeType.EdgeCode.BackFloor;

			// Removed before re-adding so the same seam is not listed under two codes.
			finalized.Remove( key );

			finalized.Add( EdgeType.EdgeCode.BackFloor, copiedScore );
				
		}

		return finalized;
	}
}
