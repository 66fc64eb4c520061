using System;
using UnityEngine;
using System.Collections.Generic;
using OpenCVForUnity;

/// <summary>
/// Take a quad and an image dimensions and start editing its seams.  
/// 
/// Using the slope of the quad's top and bottom edges and its position in the image,
/// determine which face the ImageQuad is actually on and produce its ImageSeams.
/// </summary>
public class QuadCategorizer {

	/// <summary>
	/// Size of the image inside the underlying coordinate space; topleftOffset is where its
	/// top-left corner sits.
	/// </summary>
	protected Vector2 imageDims;
	protected Vector2 topleftOffset;
	protected Vector2 edgeMargin;
	protected Vector2 oppositeMargin;

	/// <summary>
	/// If the quad's top and bottom seams' angles are less than this,
	/// it's not a side wall.
	/// </summary>
	private const float MAX_ANGLE_TO_DISQUALIFY_SIDE_WALL = 5f;

	/// <summary>
	/// Even if the quad does not have lines that are relatively close to perfect, it is of the
	/// complement surface if it doesn't extend to the width, necessarily
	/// </summary>
	private const float MAX_PERCENT_IMAGE_WIDTH_TO_ALLOW_SIDE_WALL = .45f;

	/// <summary>
	/// If the top and bottom lines differ by this much, even the back wall disqualifies
	/// </summary>
	private const float MAX_ANGLE_TO_DISQUALIFY_BACK_WALL = 35;

	/// <summary>
	/// Built once on first use, clockwise from the top-left in underlying coordinates. Later
	/// changes to topleftOffset or imageDims are not picked up.
	/// </summary>
	protected OpenCVForUnity.Point[] imageQuad;
	public QuadCategorizer(Vector2 imageDims, Vector2 topLeftOffset, Vector2 edgeMargin, Vector2 oppositeMargin) {
		this.imageDims = imageDims;
		this.topleftOffset = topLeftOffset;
		this.edgeMargin = edgeMargin;
		this.oppositeMargin = oppositeMargin;
	}

	protected OpenCVForUnity.Point[] ImageQuad {
		get {

			if( imageQuad == null ) {
			
				imageQuad = new OpenCVForUnity.Point [] { 

					new OpenCVForUnity.Point( topleftOffset.x,  topleftOffset.y),
					new OpenCVForUnity.Point( topleftOffset.x + imageDims.x, topleftOffset.y),
					new OpenCVForUnity.Point( topleftOffset.x + imageDims.x, topleftOffset.y + imageDims.y),
					new OpenCVForUnity.Point( topleftOffset.x, topleftOffset.y + imageDims.y),
					
				};
			}

			return imageQuad;
		}
	}

	protected SurfaceManager.SurfaceType quadSurface;

	public SurfaceManager.SurfaceType QuadSurface {
		get {
			return quadSurface;
		}
	}
	/// <summary>
	/// Transforms a quad (exactly 4 points) of underlying image coordinates
	/// into 1-4 ImageSeams and the ImageQuad 
	/// </summary>
	/// <param name="quad">Quad.</param>
	public List<ImageSeam> QuadToSeams( List<OpenCVForUnity.Point> quad ) {

		// Returns no seams and leaves quadSurface at its value from the previous call.
		if (quad.Count != 4) {
			Debug.LogWarning ("Attempt to get seams from a quad that has " + quad.Count + " points. not allowed");
			return new List<ImageSeam>();
		}
			
		// Need to get the leftmost and rightmost edge that we work with regardless of whether we're dealing with a left, back, right or 
		// top, bottom, left or right quad
		LineSegment left = new LineSegment();
		LineSegment right = new LineSegment();
		// Both the surface decision and the seam extraction below work only from these two edges.
		GetLeftRight( quad, ref left, ref right );

		// This is the significant decision-maker-method in this entire assembly
		// The angle/slope logic occurs here and yields which surface
		// the current quad is at
		quadSurface = GetQuadSurfaceType( left, right );

		// Then, given that surface type, get out the actual image seams
		// validated by the actual image dimensions
		List<ImageSeam> resultSeams = FilterQuad( left, right, quadSurface );

		string finalMsg = "THIS QUAD IS A: " + quadSurface.ToString()
			+ "\nImg Margin of: " + topleftOffset.ToString()
			+ "\nImage Dims Of: " + imageDims.ToString()
			+ "\n";

		for( int i = 0 ; i < resultSeams.Count; i++ ) {
			ImageSeam seam = resultSeams[i];
			
			finalMsg +=	"Seam " + i + ": " + seam.Code + " => Pt1: " + seam.Segment.Pt1.ToString() + " Pt2: " + seam.Segment.Pt2.ToString() + "\n";
		}

		for( int i = 0 ; i < quad.Count ; i ++ ) {
			finalMsg += "Quad Pt(" + i + "): " + quad[i].ToString() + "\n";
		}


		return resultSeams;
	}

	private List<ImageSeam> FilterQuad( LineSegment leftMost, LineSegment rightMost, SurfaceManager.SurfaceType surfaceType ) {

		switch( surfaceType ) {

		case SurfaceManager.SurfaceType.BACKWALL:
			return MakeBackWallSeams( leftMost, rightMost );

		case SurfaceManager.SurfaceType.LEFTWALL:
			return MakeLeftWallSeams( leftMost, rightMost );

		case SurfaceManager.SurfaceType.RIGHTWALL:
			return MakeRightWallSeams( leftMost, rightMost );

		default:
			Debug.Log("Can't extract seams from surface type " + surfaceType.ToString());
			return new List<ImageSeam>();
		}
	}

	/// <summary>
	/// Produces up to four seams. Any edge whose line does not meet the image rectangle is left
	/// out, so the list may be shorter or empty.
	/// </summary>
	private List<ImageSeam> MakeBackWallSeams( LineSegment leftMost, LineSegment rightMost ) {
		
		List<ImageSeam> result = new List<ImageSeam>();

		LineSegment leftSegment = GetValidSegment( leftMost );
		if( leftSegment != null ) {
			result.Add( new ImageSeam( leftSegment, EdgeType.EdgeCode.LeftBack ) );
		}

		LineSegment rightSegment = GetValidSegment( rightMost );
		if( rightSegment != null ) {
			result.Add( new ImageSeam( rightSegment, EdgeType.EdgeCode.RightBack ) );
		}

		LineSegment topSegment = GetValidSegment( TopSegment ( leftMost, rightMost ) );
		if( topSegment != null ) {
			result.Add( new ImageSeam( topSegment, EdgeType.EdgeCode.BackCeiling ) );
		}

		LineSegment bottomSegment = GetValidSegment( BottomSegment ( leftMost, rightMost ) );
		if( bottomSegment != null ) {
			result.Add( new ImageSeam( bottomSegment, EdgeType.EdgeCode.BackFloor ) );
		}

		return result;
	}

	/// <summary>
	/// The quad's right edge of a left wall is where it meets the back wall, so it becomes
	/// LeftBack. The leftmost edge is not turned into a seam.
	/// </summary>
	private List<ImageSeam> MakeLeftWallSeams( LineSegment leftMost, LineSegment rightMost ) {

		List<ImageSeam> result = new List<ImageSeam>();
		
		LineSegment rightSegment = GetValidSegment( rightMost );
		if( rightSegment != null ) {
			result.Add( new ImageSeam( rightSegment, EdgeType.EdgeCode.LeftBack ) );
		}
		
		LineSegment topSegment = GetValidSegment( TopSegment ( leftMost, rightMost ) );
		if( topSegment != null ) {
			result.Add( new ImageSeam( topSegment, EdgeType.EdgeCode.LeftCeiling ) );
		}
		
		LineSegment bottomSegment = GetValidSegment( BottomSegment ( leftMost, rightMost ) );
		if( bottomSegment != null ) {
			result.Add( new ImageSeam( bottomSegment, EdgeType.EdgeCode.LeftFloor ) );
		}

		return result;
	}

	private List<ImageSeam> MakeRightWallSeams( LineSegment leftMost, LineSegment rightMost ) {

		List<ImageSeam> result = new List<ImageSeam>();
		
		// Mirror of the left wall: the quad's left edge meets the back wall and is coded
		// RightBack.
		LineSegment leftSegment = GetValidSegment( leftMost );
		if (leftSegment != null) {
			result.Add (new ImageSeam (leftSegment, EdgeType.EdgeCode.RightBack));
		}
			
		LineSegment topSegment = GetValidSegment( TopSegment ( leftMost, rightMost ) );
		if( topSegment != null ) {
			result.Add( new ImageSeam( topSegment, EdgeType.EdgeCode.RightCeiling ) );
		}
		
		LineSegment bottomSegment = GetValidSegment( BottomSegment ( leftMost, rightMost ) );
		if( bottomSegment != null ) {
			result.Add( new ImageSeam( bottomSegment, EdgeType.EdgeCode.RightFloor ) );
		}

		return result;
	}


	/// <summary>
	/// Finds a segment running along the top of an image whose left point is the leftmost
	/// left point on the image (in underlying pixel coordinates), and whose rightmost 
	/// point is the right most point, regardless of which actual point
	/// in the tested segments is contributing those points.
	/// </summary>
	/// <returns>The segment.</returns>
	/// <param name="leftMost">Left most.</param>
	/// <param name="rightMost">Right most.</param>
	private LineSegment TopSegment( LineSegment leftMost, LineSegment rightMost ) {
		// Takes the smaller-y endpoint of each side edge; on equal y it takes Pt2. For left
		// (10,5)-(12,300) and right (400,20)-(398,310) this gives (10,5)-(400,20).
		OpenCVForUnity.Point ptLeft = leftMost.Pt1.y < leftMost.Pt2.y
			? leftMost.Pt1 : leftMost.Pt2;
		
		OpenCVForUnity.Point ptRight = rightMost.Pt1.y < rightMost.Pt2.y
			? rightMost.Pt1 : rightMost.Pt2;
		
		return new LineSegment( ptLeft, ptRight );
	}

	/// <summary>
	/// Gets a line that runs along an image, given the ascertained underlying space that runs between
	/// the left most (x) and right most (x) of that image.
	/// 
	/// </summary>
	/// <returns>The segment.</returns>
	/// <param name="leftMost">Left most.</param>
	/// <param name="rightMost">Right most.</param>
	private LineSegment BottomSegment( LineSegment leftMost, LineSegment rightMost ) {
		// Same as TopSegment but keeps the larger-y endpoint; on equal y it takes Pt2.
		OpenCVForUnity.Point ptLeft = leftMost.Pt1.y > leftMost.Pt2.y
			? leftMost.Pt1 : leftMost.Pt2;
		
		OpenCVForUnity.Point ptRight = rightMost.Pt1.y > rightMost.Pt2.y
			? rightMost.Pt1 : rightMost.Pt2;
		
		return new LineSegment( ptLeft, ptRight );
	}

	/// <summary>
	/// Converts a source segment in "Underlying coordinates" to "Image Quad" coordinates
	/// If the source segment doesn't intersect with the image quad, this
	/// returns null.
	/// </summary>
	/// <returns>The valid segment.</returns>
	/// <param name="source">Source.</param>
	private LineSegment GetValidSegment( LineSegment source ) {
		
		Point intersect1 = new Point ();
		Point intersect2 = new Point ();

		Point topLeft = new Point (topleftOffset.x, topleftOffset.y);


		// First extend the source segment to the edges of teh quad if it's off of the quad (as most
		// segments will be off of their quads)
		if (CVUtils.IntersectLineWithQuad (source.Pt1, source.Pt2, ImageQuad, ref intersect1, ref intersect2)) {

			// The crossing points are found in underlying coordinates against ImageQuad.
			// Subtracting topLeft then turns them into image-local coordinates.
			return new LineSegment( 
				intersect1.minus(topLeft),
				intersect2.minus(topLeft) );
		} 

		return null;

	}
		
	/// <summary>
	/// Gets the type of the quad surface.  Which surface this this quad really on
	/// </summary>
	/// <returns>The quad surface type.</returns>
	/// <param name="leftMost">Left most.  Must be on the same dimension as the QuadCategorizer's lines</param>
	/// <param name="rightMost">Right most.</param>
	private SurfaceManager.SurfaceType GetQuadSurfaceType( LineSegment leftMost, LineSegment rightMost ) {

		Point topLeft = new Point (topleftOffset.x, topleftOffset.y);
		// Shifted to image-local coordinates so the edge tests can compare against 0 and
		// imageDims.x.
		LineSegment leftLocal = new LineSegment( leftMost.Pt1.minus(topLeft), leftMost.Pt2.minus(topLeft) );
		LineSegment rightLocal= new LineSegment( rightMost.Pt1.minus(topLeft), rightMost.Pt2.minus(topLeft) );

		// Each edge's horizontal position is the mean x of its two endpoints.
		float leftPosition = (float)(leftLocal.Pt1.x + leftLocal.Pt2.x) / 2;
		float rightPosition = (float)(rightLocal.Pt1.x + rightLocal.Pt2.x) / 2;

		// Passing 0 as the edge selects the left-edge branch of IsAtEdge; imageDims.x selects the
		// right-edge branch.
		bool leftMostIsAtEdge = IsAtEdge( leftPosition, 0, edgeMargin.x );
		bool rightMostIsAtEdge = IsAtEdge( rightPosition, imageDims.x, edgeMargin.x);

		LineSegment topSeg = TopSegment( leftMost, rightMost );
		topSeg = new LineSegment( topSeg.Pt1.minus(topLeft), topSeg.Pt2.minus(topLeft) );
		LineSegment bottomSeg = BottomSegment( leftMost, rightMost );
		bottomSeg = new LineSegment( bottomSeg.Pt1.minus(topLeft), bottomSeg.Pt2.minus(topLeft) );
		// One scorer is reused for both edges. Each ScoreSegment call overwrites its stored score,
		// so only the returned values are kept.
		SlopeConditionScorer topScorer = new SlopeConditionScorer( 100, true, MAX_ANGLE_TO_DISQUALIFY_SIDE_WALL, 0 );
		float topScore = topScorer.ScoreSegment( topSeg, null );
		float bottomScore = topScorer.ScoreSegment( bottomSeg, null );

		// Both the top and bottom lines must score strictly above zero.
		bool topAndBottomMatch = (topScore > 0 && bottomScore > 0);

		// Width of the quad as a fraction of the image width
		float quadDifferenceInWidth = (rightPosition - leftPosition) / imageDims.x;

		// It's a side wall if its smaller than this percent
		// regardless of whether the angle would suggest a side wall or a back wall
		bool quadWidthIsSideWallSized = (quadDifferenceInWidth > MAX_PERCENT_IMAGE_WIDTH_TO_ALLOW_SIDE_WALL);


		// Stays BACKWALL when neither edge touches a side, which sends that case through the
		// back-wall slope check.
		SurfaceManager.SurfaceType allPointsToType = SurfaceManager.SurfaceType.BACKWALL;

		// A quad reaching both image sides is a back wall without any slope check.
		if (leftMostIsAtEdge && rightMostIsAtEdge) {
			return SurfaceManager.SurfaceType.BACKWALL;
		} else if ( leftMostIsAtEdge && !rightMostIsAtEdge ) {
			// Touching only the left side means a right wall, unless the lines are near flat or
			// the quad is wide.
			allPointsToType = topAndBottomMatch || quadWidthIsSideWallSized
				? SurfaceManager.SurfaceType.BACKWALL
				: SurfaceManager.SurfaceType.RIGHTWALL;
		} else if (rightMostIsAtEdge && !leftMostIsAtEdge) {
			allPointsToType = topAndBottomMatch || quadWidthIsSideWallSized
				? SurfaceManager.SurfaceType.BACKWALL
				: SurfaceManager.SurfaceType.LEFTWALL;

		}

		if( allPointsToType == SurfaceManager.SurfaceType.BACKWALL ) {

			// Check for backwall max-slope disqualification
			SlopeConditionScorer backWallScorer = new SlopeConditionScorer( 100, true, MAX_ANGLE_TO_DISQUALIFY_BACK_WALL, 0 );
			// The same 35-degree limit applies to both lines, and both must pass.
			float backScorerScore = backWallScorer.ScoreSegment( topSeg, null );
			float frontScorerScore = backWallScorer.ScoreSegment( bottomSeg, null );

			if( backScorerScore > 0 && frontScorerScore > 0 ) {
				return allPointsToType;
			}

		}

		// Still may not have a valid back wall.  Need to default to the side that has the longer span
		// Meaning if we have a back wall by this point, we're decided it's false.
		// In this case we just go with which ever side is longer and call that the side
		if( allPointsToType == SurfaceManager.SurfaceType.BACKWALL ) {
			// Reached when the back-wall slope check failed. The longer image-local edge decides;
			// equal lengths give RIGHTWALL.
			if( leftLocal.Length > rightLocal.Length ) {
				return SurfaceManager.SurfaceType.LEFTWALL;
			} else {
				return SurfaceManager.SurfaceType.RIGHTWALL;
			}
		}

		// Only a side wall chosen in the one-sided branches reaches here.
		return allPointsToType;
	}

	/// <summary>
	/// Determines whether the specified value is at the given edge within the tolerance for distance
	/// </summary>
	/// <returns><c>true</c> if this instance is at edge the specified segmentPosition edge marginTolerance; otherwise, <c>false</c>.</returns>
	/// <param name="segmentPosition">Segment position.</param>
	/// <param name="edge">Edge.</param>
	/// <param name="marginTolerance">Margin tolerance.</param>
	private bool IsAtEdge( float segmentPosition, float edge, float marginTolerance ) {

		// An edge larger than the tolerance is treated as the right side, otherwise as the left
		// side. If imageDims.x is not larger than edgeMargin.x, the right side takes the left-side
		// test.
		bool normalEdge = edge > marginTolerance;

		if( normalEdge ) {
			// Positions past the edge count as at the edge. With width 1000 and margin 30, both
			// 980 and 1010 pass.
			if( (segmentPosition > edge) || ( edge - segmentPosition < marginTolerance ) ) {
				return true;	
			}
		} else {
			// With margin 30, both 25 and -5 count as at the left edge.
			if( (segmentPosition < edge) || ( segmentPosition - edge < marginTolerance ) ) {
				return true;	
			} 
		}
		

		return false;
	}



	/// <summary>
	/// Gets the left right edges of the quad given a quad space of negative x and positive x
	/// </summary>
	/// <param name="quad">Quad.</param>
	/// <param name="left">Left.</param>
	/// <param name="right">Right.</param>
	private void GetLeftRight( List<OpenCVForUnity.Point> quad, ref LineSegment left, ref LineSegment right ) {

		// Sorts a copy so the caller's list keeps its order and its points are not shared with the
		// segments.
		List<OpenCVForUnity.Point> copy = new List<OpenCVForUnity.Point>();
		for( int i = 0; i < quad.Count; i++ ) {
			copy.Add(new OpenCVForUnity.Point( quad[i].x, quad[i].y ));
		}
		
		// The two smallest-x points form the left edge and the two largest the right. List.Sort is
		// not stable, so the pairing of equal x values is not fixed.
		copy.Sort( delegate(OpenCVForUnity.Point a, OpenCVForUnity.Point b) { return a.x.CompareTo( b.x ); } );


		left = new LineSegment( copy[0], copy[1], "left" );
		right = new LineSegment( copy[2], copy[3], "right" );
		
	}
}
