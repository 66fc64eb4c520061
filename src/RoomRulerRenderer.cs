/*
 * Draws a world-space ruler along a back corner edge or up a wall, with optional caps at ends that
 * run off screen, sized so line width and cap length stay fixed in screen pixels. ShowRuler calls
 * RulerMetrics, which raycasts from screen points to find the wall in view, then picks the
 * back-left or back-right edge or a line through the hit point, then trims the line to its
 * on-screen part and picks caps. These stages pass results through the fields start, end, caps,
 * lineWidth, endCapSize, rulerPos and controllingSurface, so they must run in that order.
 * CapDeltas and OtherSurface read the fields set by those earlier stages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using OpenCVForUnity;

public class RoomRulerRenderer : MonoBehaviour
{
	/// <summary>
	/// Which ends get a cap. A cap marks an end that was off screen before trimming, and None means
	/// both corners were visible.
	/// </summary>
	public enum RulerCaps
	{
		None = 0,
		StartCap,
		EndCap,
		Both
	}

	/// <summary>
	/// Wall is a line through the hit point on a wall. The corner values pair the chosen back
	/// corner edge with whether the hit surface was the back wall or another wall.
	/// </summary>
	public enum RulerPosEdge
	{
		Wall = 0,
		LeftCornerBack,
		LeftCornerLeft,
		RightCornerBack,
		RightCornerRight
	}

	/// Line renderer that lets me configure width in screen coordinates
	public LineRenderer Leg;
	public LineRenderer StartCap;
	public LineRenderer EndCap;

	protected RulerCaps caps;
	protected Vector3 start = Vector3.zero;
	protected Vector3 end = Vector3.zero;
	/// <summary>
	/// endCapSize and lineWidth are in world units and are recomputed from the screen-pixel values
	/// by DetermineCapsAndLengths, so these initial values only apply before the first successful
	/// ShowRuler.
	/// </summary>
	protected float endCapSize = 25f;
	protected float lineWidth = 5f;
	public float LineWidthScreen = 5f;
	public float EndCapLengthScreen = 100f;
	/// <summary>
	/// totalCeilingHeightWorld is the untrimmed edge length, while rulerHeightWorld is the length
	/// after trimming and is what RulerHeight reports.
	/// </summary>
	protected float totalCeilingHeightWorld = 1.0f;
	protected float rulerHeightWorld = 1.0f;
	protected Vector3 bestPosition = Vector3.zero;
	/// <summary>
	/// Set from the raycast hit in DetermineFullStartAndEnd, and dereferenced without a check by
	/// CapDeltas and OtherSurface.
	/// </summary>
	protected SurfaceManager controllingSurface = null;
	protected RulerPosEdge rulerPos = RulerPosEdge.Wall;
	protected EdgeType rulerEdge = null;

	public RulerPosEdge RulerPos
	{
		get { return rulerPos; }
	}

	public EdgeType RulerEdge
	{
		get { return rulerEdge; }
	}

	public float RulerHeight
	{
		get { return rulerHeightWorld; }
	}

	public Vector3 BestPosition
	{
		get { return bestPosition; }
	}

	public void HideRuler()
	{
		Leg.gameObject.SetActive(false);
		StartCap.gameObject.SetActive(false);
		EndCap.gameObject.SetActive(false);
	}

	public void ShowRuler(List<RoomEdgeSegment> edges, Camera roomCamera)
	{
		// If RulerMetrics fails, the renderers are left exactly as they were, so a previously
		// shown ruler stays visible.
		if (RulerMetrics(edges, roomCamera))
		{
			Leg.gameObject.SetActive(true);
			Vector3[] pointsWorld =
			{
				start,
				end
			};
			Leg.numPositions = 2;
			Leg.SetPositions(pointsWorld);
			Leg.startWidth = lineWidth;
			Leg.endWidth = lineWidth;

			// Midpoint of the trimmed line, for example start (0,0,0) and end (0,2,0) give
			// (0,1,0).
			bestPosition = start + (end - start) * 0.5f;
			// An end without a cap has its renderer deactivated here, so a cap left over from an
			// earlier frame is not left showing.
			switch (caps)
			{
				case RulerCaps.Both:
					ShowCap(EndCap, roomCamera, end);
					ShowCap(StartCap, roomCamera, start);
					break;
				case RulerCaps.EndCap:
					ShowCap(EndCap, roomCamera, end);
					StartCap.gameObject.SetActive(false);
					break;
				case RulerCaps.StartCap:
					ShowCap(StartCap, roomCamera, start);
					EndCap.gameObject.SetActive(false);
					break;
				case RulerCaps.None:
					StartCap.gameObject.SetActive(false);
					EndCap.gameObject.SetActive(false);
					break;
			}
		}
	}

	/// <summary>
	/// The cap is a three-point polyline from capCenter + deltas[0] through capCenter to capCenter
	/// + deltas[1]. It is a straight bar when the deltas are opposite and a bent tick when they
	/// follow two walls.
	/// </summary>
	protected void ShowCap(LineRenderer cap, Camera camera, Vector3 capCenter)
	{
		Vector3[] capdeltas = new Vector3[2];
		CapDeltas(camera, ref capdeltas);

		Vector3[] pointsWorld =
		{
			capCenter + capdeltas[0],
			capCenter,
			capCenter + capdeltas[1]
		};

		cap.numPositions = 3;
		cap.SetPositions(pointsWorld);
		cap.startWidth = lineWidth;
		cap.endWidth = lineWidth;
		cap.gameObject.SetActive(true);
	}

	// determine 2 deltas for left and right caps based on position we are at
	protected void CapDeltas(Camera camera, ref Vector3[] deltas)
	{
		// Each default arm is half of endCapSize along the controlling surface's local right axis,
		// for example endCapSize 0.2 gives arms of ±0.1, making a bar centred on the end.
		var otherX = controllingSurface.transform.right;
		var xdelta = this.endCapSize/2.0f;
		var defaultDelta = new Vector3(otherX.x*xdelta, otherX.y*xdelta, otherX.z*xdelta);
		deltas[0] = defaultDelta;
		deltas[1] = -defaultDelta;
		// In corner positions the second arm follows the adjacent wall's right axis, so the cap
		// bends round the corner. The sign used in each case decides which way along that wall the
		// arm points.
		switch (rulerPos)
		{
			case RulerPosEdge.LeftCornerBack:
				deltas[0] = defaultDelta;
				var otherLeft1 = OtherSurface();
				if (otherLeft1 != null)
				{
					var otherRight = otherLeft1.transform.right;
					deltas[1] = new Vector3(otherRight.x * -xdelta, otherRight.y * -xdelta, otherRight.z * -xdelta);
				}
				else
				{
					deltas[1] = defaultDelta;
				}
				break;
			case RulerPosEdge.LeftCornerLeft:
				deltas[0] = -defaultDelta;
				var otherLeft2 = OtherSurface();
				if (otherLeft2 != null)
				{
					var otherRight = otherLeft2.transform.right;
					deltas[1] = new Vector3(otherRight.x * xdelta, otherRight.y * xdelta, otherRight.z * xdelta);
				}
				else
				{
					deltas[1] = defaultDelta;
				}
				break;
			case RulerPosEdge.RightCornerBack:
				deltas[0] = -defaultDelta;
				var otherRight2 = OtherSurface();
				if (otherRight2 != null)
				{
					var otherLeft = otherRight2.transform.right;
					deltas[1] = new Vector3(otherLeft.x * xdelta, otherLeft.y * xdelta, otherLeft.z * xdelta);
				}
				else
				{
					deltas[1] = defaultDelta;
				}
				break;
			case RulerPosEdge.RightCornerRight:
				deltas[0] = defaultDelta;
				var otherRight1 = OtherSurface();
				if (otherRight1 != null)
				{
					// Negating the axis before scaling by +xdelta is the same as scaling by
					// -xdelta.
					var otherLeft = otherRight1.transform.right * -1;
					deltas[1] = new Vector3(otherLeft.x * xdelta, otherLeft.y * xdelta, otherLeft.z * xdelta);
				}
				else
				{
					deltas[1] = defaultDelta;
				}
				break;
			case RulerPosEdge.Wall:
			default:
				deltas[1] = -defaultDelta;
				break;
		}
	}

	protected SurfaceManager OtherSurface()
	{
		// Returns the wall across the corner: the side wall for back-corner positions and the back
		// wall for side-wall positions. The Wall position keeps the controlling surface's own
		// type.
		var otherManagers = controllingSurface.Adjacents;
		if (otherManagers == null || otherManagers.Length == 0)
		{
			return controllingSurface;
		}
		var searchType = controllingSurface.surfaceType;
		switch (rulerPos)
		{
			case RulerPosEdge.LeftCornerBack:
				searchType = SurfaceManager.SurfaceType.LEFTWALL;
				break;
			case RulerPosEdge.LeftCornerLeft:
				searchType = SurfaceManager.SurfaceType.BACKWALL;
				break;
			case RulerPosEdge.RightCornerBack:
				searchType = SurfaceManager.SurfaceType.RIGHTWALL;
				break;
			case RulerPosEdge.RightCornerRight:
				searchType = SurfaceManager.SurfaceType.BACKWALL;
				break;
		}

		foreach (var manager in otherManagers)
		{
			if (manager.surfaceType == searchType)
			{
				return manager;
			}
		}
		// Falls back to the controlling surface itself when nothing matches, so the second cap arm
		// then uses the same right axis as the first.
		return controllingSurface;
	}

	// determine world dimensions of the ruler based on position we are at
	protected bool RulerMetrics(List<RoomEdgeSegment> edges, Camera camera)
	{
		RaycastHit centerHitWall;
		// Each stage returns false on failure before the next runs, so later stages can rely on a
		// real hit and on ends having been set.
		bool finderWallVisible = CenterSurface(camera, out centerHitWall);
		if (!finderWallVisible)
		{
			return false;
		}
		if (centerHitWall.collider == null || centerHitWall.collider.gameObject == null)
		{
			return false;
		}
		bool foundEnds = DetermineFullStartAndEnd(edges, camera, centerHitWall);
		if (!foundEnds)
		{
			return false;
		}

		// Must come after DetermineFullStartAndEnd, because it projects and then shortens the full
		// edge stored in start and end.
		DetermineCapsAndLengths(camera);

		return true;
	}

	// always line up width of ruler red-line such that the ends lines up with corners, when corners in view
	// then, once we see the back corners
	protected void DetermineCapsAndLengths(Camera camera)
	{
		// start and end at this point should be the full back wall extents
		Vector3 screenStart = camera.WorldToScreenPoint(start);
		Vector3 screenEnd = camera.WorldToScreenPoint(end);

		// first push is by back walls that are really wide
		bool screenStartInView = (screenStart.x > 1 && screenStart.x < Screen.width - 1) && (screenStart.y > 1 && screenStart.y < Screen.height - 1);
		// An end counts as in view only if it is more than one pixel inside every screen border,
		// which matches the one-pixel inset of screenCorners.
		bool screenEndInView = (screenEnd.x > 1 && screenEnd.x < Screen.width - 1) && (screenEnd.y > 1 && screenEnd.y < Screen.height - 1);

		// cache roof height if we have valid start/end
		totalCeilingHeightWorld = (start - end).magnitude;
		// Both ends projecting to the same pixel would give zero, so a small floor keeps the
		// division below finite.
		float totalCeilingHeightScreen = (screenStart - screenEnd).magnitude;
		if (totalCeilingHeightScreen <= 0.0000f)
		{
			totalCeilingHeightScreen = 0.01f;
		}

		// World units per pixel times the wanted pixel size. For example a 3 m edge spanning 600
		// px gives 0.005 m per pixel, so 5 px becomes 0.025 m and 100 px becomes 0.5 m. One ratio
		// for the whole edge averages out perspective.
		lineWidth = (totalCeilingHeightWorld/totalCeilingHeightScreen)*LineWidthScreen;
		endCapSize = (totalCeilingHeightWorld/totalCeilingHeightScreen)*EndCapLengthScreen;

		// all the corners in view
		if (screenStartInView && screenEndInView)
		{
			caps = RulerCaps.None;
			rulerHeightWorld = totalCeilingHeightWorld;
			return;
		}

		// A cap goes on each end that was off screen.
		caps = (!screenStartInView && !screenEndInView ? RulerCaps.Both : (!screenStartInView ? RulerCaps.StartCap : RulerCaps.EndCap));

		// Fraction of the projected edge inside the screen rectangle, or 0 when it misses the
		// screen entirely.
		var percent = PercentageOfRulerOnScreen(screenStart, screenEnd);

		// so that we are hidden behind the walls drawn
		var segLength = (start - end).magnitude;
		const float fudge = 0.8f;
		// Keeps only 80% of the visible fraction, so the trimmed ends sit further inside the view.
		// For example 0.5 becomes 0.4, so 60% of the edge is cut.
		percent *= fudge;

		// and then pull back ruler that much more, distance recomputed
		switch (caps)
		{
			case RulerCaps.Both:
			{
				// The cut is shared equally by both ends. For example length 3 and percent 0.4
				// remove 1.8, so 0.9 comes off each end. Since percent is at most 0.8, the moved
				// end never passes start, and the direction at the next step is unchanged.
				float oneCap = ((1.0f - percent)*segLength)/2.0f;
				Vector3 backTowardsEnd = (start - end).normalized;
				end = new Vector3(end.x + backTowardsEnd.x*oneCap, end.y + backTowardsEnd.y*oneCap, end.z + backTowardsEnd.z*oneCap);
				Vector3 backTowardsStart = (end - start).normalized;
				start = new Vector3(start.x + backTowardsStart.x*oneCap, start.y + backTowardsStart.y*oneCap, start.z + backTowardsStart.z*oneCap);
			}
				break;
			case RulerCaps.EndCap:
			{
				Vector3 backTowardsEnd = (start - end).normalized;
				// Only end moves, shifted toward start by the whole cut, while start stays on its
				// visible corner.
				float fullMove = (1.0f - percent)*segLength;
				end = new Vector3(end.x + backTowardsEnd.x*fullMove, end.y + backTowardsEnd.y*fullMove, end.z + backTowardsEnd.z*fullMove);
			}
				break;
			case RulerCaps.StartCap:
			{
				Vector3 backTowardsStart = (end - start).normalized;
				float fullMove = (1.0f - percent)*segLength;
				start = new Vector3(start.x + backTowardsStart.x*fullMove, start.y + backTowardsStart.y*fullMove, start.z + backTowardsStart.z*fullMove);
			}
				break;
		}

		// The trimmed length, percent times segLength, for example 0.4 × 3 = 1.2.
		rulerHeightWorld = (start - end).magnitude;
	}

	// given points in screen space that translate from the ruler's endpoints
	// find the percentage of the ruler that is within the screen
	protected float PercentageOfRulerOnScreen(Vector3 screenStart, Vector3 screenEnd)
	{
		// Drops depth and clips the 2D segment to the screen quad with
		// CVUtils.IntersectLineWithQuad, then returns the clipped length over the full length.
		var screenPt0 = new Point(screenStart.x, screenStart.y);
		var screenPt1 = new Point(screenEnd.x, screenEnd.y);
		Point outputEnd = new Point();
		Point outputStart = new Point();
		float lineLengthOrig = (float)screenPt0.minus(screenPt1).magnitude();
		if (CVUtils.IntersectLineWithQuad(screenPt0, screenPt1, screenCorners, ref outputStart, ref outputEnd))
		{
			float lineLengthNew = (float)outputStart.minus(outputEnd).magnitude();
			float lengthPercent = lineLengthNew/lineLengthOrig;
			return lengthPercent;
		}
		return 0.0f;
	}

	// find positions of ruler start and end relative to cameras view of the surface we clicked on
	protected bool DetermineFullStartAndEnd(List<RoomEdgeSegment> edges, Camera camera, RaycastHit hitWall)
	{
		// fetch the edges of the back wall
		RoomEdgeSegment backRightEdge = null, backLeftEdge = null;
		// Only LeftBack and RightBack edges are used, and if either code appears twice the later
		// segment wins.
		foreach (var edge in edges)
		{
			switch (edge.edgeType.Code)
			{
				case EdgeType.EdgeCode.LeftBack:
					backLeftEdge = edge;
					break;
				case EdgeType.EdgeCode.RightBack:
					backRightEdge = edge;
					break;
			}
		}

		if (backLeftEdge == null || backRightEdge == null)
		{
			Debug.Log("Missing Right/Left Edge from set - cannot continue");
			return false;
		}

		// sort edges by left and right (left being closer to screen-left, center)
		// from those we can determine corners
		GameObject centerHitObject = hitWall.collider.gameObject;
		this.controllingSurface = centerHitObject.GetComponent<SurfaceManager>();
		if (this.controllingSurface == null)
		{
			// Clears start and end so a surface without the component leaves no stale ruler ends
			// behind.
			start = end = Vector3.zero;
			Debug.LogWarning("Surface we hit does not have surface manager component!");
			return false;
		}

		// determine start and end by projecting known edge segments to screen and determining which is closer to center based on screen X
		var surfaceTransform = centerHitObject.transform.parent; // ugly - all surface transforms are children of one parent, since they are all to scale
		// Edge points are in the local space of the parent shared by the surfaces and are moved to
		// world space here.
		Vector3 backLeftPt1 = surfaceTransform.localToWorldMatrix.MultiplyPoint(backLeftEdge.pt1);
		Vector3 backLeftPt2 = surfaceTransform.localToWorldMatrix.MultiplyPoint(backLeftEdge.pt2);
		Vector3 backRightPt1 = surfaceTransform.localToWorldMatrix.MultiplyPoint(backRightEdge.pt1);
		Vector3 backRightPt2 = surfaceTransform.localToWorldMatrix.MultiplyPoint(backRightEdge.pt2);

		Vector3 backLeftProj1 = camera.WorldToScreenPoint(backLeftPt1);
		Vector3 backLeftProj2 = camera.WorldToScreenPoint(backLeftPt2);
		Vector3 backRightProj1 = camera.WorldToScreenPoint(backRightPt1);
		Vector3 backRightProj2 = camera.WorldToScreenPoint(backRightPt2);

		// rightx and leftx are the smaller horizontal pixel distance from screen centre among each
		// edge's two projected endpoints.
		float rightx = Mathf.Abs(Screen.width/2.0f - backRightProj1.x) < Mathf.Abs(Screen.width/2.0f - backRightProj2.x)
							 ? Mathf.Abs(Screen.width/2.0f - backRightProj1.x)
							 : Mathf.Abs(Screen.width/2.0f - backRightProj2.x);
		float leftx = Mathf.Abs(Screen.width/2.0f - backLeftProj1.x) < Mathf.Abs(Screen.width/2.0f - backLeftProj2.x)
							? Mathf.Abs(Screen.width/2.0f - backLeftProj1.x)
							: Mathf.Abs(Screen.width/2.0f - backLeftProj2.x);

		// Corner mode applies when either edge has an endpoint within a quarter screen width of
		// the centre. For example, with width 1000 the threshold is 250, and rightx 120 against
		// leftx 400 picks the right edge. On a tie the left edge wins.
		if (rightx < Screen.width/4.0f || leftx < Screen.width/4.0f)
		{
			if (rightx < leftx)
			{
				start = backRightPt1;
				end = backRightPt2;
				// Any hit surface other than the back wall gives the side-wall variant.
				rulerPos = controllingSurface.surfaceType == SurfaceManager.SurfaceType.BACKWALL ? RulerPosEdge.RightCornerBack : RulerPosEdge.RightCornerRight;
				rulerEdge = new EdgeType(EdgeType.EdgeCode.RightBack);
			}
			else
			{
				start = backLeftPt1;
				end = backLeftPt2;
				rulerPos = controllingSurface.surfaceType == SurfaceManager.SurfaceType.BACKWALL ? RulerPosEdge.LeftCornerBack : RulerPosEdge.LeftCornerLeft;
				rulerEdge = new EdgeType(EdgeType.EdgeCode.LeftBack);
			}
			// in view
			return true;
		}
		else
		{
			// go back
			// get local x for back wall surface
			if (controllingSurface.surfaceType == SurfaceManager.SurfaceType.RIGHTWALL)
			{
				// Wall mode takes the right edge on the right wall and the left edge otherwise,
				// converted into the hit surface's local space.
				start = centerHitObject.transform.worldToLocalMatrix.MultiplyPoint(backRightPt1);
				end = centerHitObject.transform.worldToLocalMatrix.MultiplyPoint(backRightPt2);
			}
			else
			{
				start = centerHitObject.transform.worldToLocalMatrix.MultiplyPoint(backLeftPt1);
				end = centerHitObject.transform.worldToLocalMatrix.MultiplyPoint(backLeftPt2);
			}

			Vector3 hitInLocal = centerHitObject.transform.worldToLocalMatrix.MultiplyPoint(hitWall.point);
			// Keeps the edge's other local coordinates but takes x from the hit point, sliding the
			// corner edge across to the hit point before converting back to world space.
			start.x = hitInLocal.x;
			end.x = hitInLocal.x;
			start = centerHitObject.transform.localToWorldMatrix.MultiplyPoint(start);
			end = centerHitObject.transform.localToWorldMatrix.MultiplyPoint(end);
			rulerPos = RulerPosEdge.Wall;
			rulerEdge = new EdgeType(EdgeType.EdgeCode.Unknown);
			return true;
		}
	}

	/// <summary>
	/// Rebuilt on every access from the current screen size, so it follows resolution changes. It
	/// is inset one pixel, in the same order as the quad corners.
	/// </summary>
	protected static Point[] screenCorners => new Point[] {
		new Point(1, 1),
		new Point(Screen.width - 1, 1),
		new Point(Screen.width - 1, Screen.height - 1),
		new Point(1,Screen.height - 1)
	};

	protected bool CenterSurface(Camera camera, out RaycastHit centerHitSurface)
	{
		// Tried in order: centre, three-quarter height, quarter height, 10 px from the top, then
		// 10 px from the bottom. The first point over the back, left or right wall wins, and
		// ceiling or floor hits are skipped.
		List<Vector2> viewPoints = new List<Vector2>
							 {
								 new Vector2(Screen.width/2.0f, Screen.height/2.0f),
								 new Vector2(Screen.width/2.0f, Screen.height/2.0f + Screen.height/4.0f),
								 new Vector2(Screen.width/2.0f, Screen.height/4.0f),
								 new Vector2(Screen.width/2.0f, Screen.height - 10.0f),
								 new Vector2(Screen.width/2.0f, 10.0f)
							 };

		foreach (Vector2 viewPoint in viewPoints)
		{
			var surface = SurfaceUnderPoint(viewPoint, camera, out centerHitSurface);
			if (surface == SurfaceManager.SurfaceType.BACKWALL
				|| surface == SurfaceManager.SurfaceType.LEFTWALL
				|| surface == SurfaceManager.SurfaceType.RIGHTWALL)
			{
				return true;
			}
		}
		// On failure the out value is reset to a default hit, since the last probe may have filled
		// it with a ceiling or floor hit.
		centerHitSurface = new RaycastHit();
		return false;
	}

	// what wall we are under
	protected bool RulerBase(Camera camera, out RaycastHit hitSurface, out EdgeType.EdgeCode edge)
	{
		// Only the screen centre is tested. Every wall, the ceiling and the floor map to a corner
		// edge code, so the result is false only when no listed surface type is hit.
		Vector2 viewPoint = new Vector2(Screen.width/2.0f, Screen.height/2.0f);

		var surfaceType = SurfaceUnderPoint(viewPoint, camera, out hitSurface);
		edge = EdgeType.EdgeCode.Unknown;
		switch (surfaceType)
		{
			case SurfaceManager.SurfaceType.BACKWALL:
				edge = EdgeType.EdgeCode.LeftBack;
				break;
			case SurfaceManager.SurfaceType.LEFTWALL:
				edge = EdgeType.EdgeCode.LeftBack;
				break;
			case SurfaceManager.SurfaceType.RIGHTWALL:
				edge = EdgeType.EdgeCode.RightBack;
				break;
			case SurfaceManager.SurfaceType.CEILING:
				edge = EdgeType.EdgeCode.LeftBack;
				break;
			case SurfaceManager.SurfaceType.FLOOR:
				edge = EdgeType.EdgeCode.LeftBack;
				break;
			default:
				break;
		}

		bool clearCenterSurface = edge != EdgeType.EdgeCode.Unknown;
		return clearCenterSurface;
	}

	// find surface under screen point
	protected SurfaceManager.SurfaceType SurfaceUnderPoint(Vector2 screenPoint, Camera camera, out RaycastHit hit)
	{
		Ray r = camera.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, float.MaxValue));
		// RaycastAll gives hits in no set order, so the loop keeps the nearest one that has a
		// SurfaceManager and is not the front wall. If none qualifies it returns NONE with a
		// default hit.
		RaycastHit[] hits = Physics.RaycastAll(r, float.MaxValue);
		SurfaceManager.SurfaceType surfaceType = SurfaceManager.SurfaceType.NONE;
		hit = new RaycastHit();
		if (hits.Length > 0)
		{
			float nearestDist = float.MaxValue;
			for (int i = 0; i < hits.Length; i++)
			{
				if (hits[i].distance < nearestDist)
				{
					GameObject go = hits[i].transform.gameObject;
					SurfaceManager surface = go.GetComponent<SurfaceManager>();
					// ignore front wall
					if (surface != null && surface.surfaceType != SurfaceManager.SurfaceType.FRONTWALL)
					{
						nearestDist = hits[i].distance;
						surfaceType = surface.surfaceType;
						hit = hits[i];
					}
				}
			}
		}
		return surfaceType;
	}
}
