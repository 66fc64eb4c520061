using UnityEngine;
using System.Collections.Generic;
using System;

// segment of data seam represents
// camera to translate seam to screen
// imagedims of resultant image - so we can scale screen to image
public class RoomSeamProxy
{
	private Camera translator = null;
	private Transform surfaceTransform = null;
	private Transform backWalltransform = null;

	private RoomEdgeSegment edge = null;

	/// <summary>
	/// Points stay zero until UpdateEdge runs. Instances come from CreateRoomSeam.
	/// </summary>
	protected RoomSeamProxy(Transform surfaceTransform, Transform backWallTransform, Camera translator, EdgeType edgeType)
	{
		edge = new RoomEdgeSegment(Vector3.zero, Vector3.zero, edgeType);
		this.surfaceTransform = surfaceTransform;
		this.backWalltransform = backWallTransform;
		this.translator = translator;
	}

	public Camera Translator
	{
		get { return translator; }
	}

	/// <summary>
	/// Recomputed from the current transforms on every call.
	/// </summary>
	public RoomEdgeSegment GetEdge()
	{
		UpdateEdge();
		return edge;
	}

	// we assume seams are a set parallel line segments
	// the lines will intersect a backwall 
	// and that they have endpoints we can reason about concretely
	// the segment may have end points that are not visible from the current translator
	// this is ok
	// this method will fetch the beginning of the line segment to be either a null result
	// or within a viewport - likewise with the endpoint - they aren't both null
	// this purely exists to test for computing between surface segments how much they overlap but we don't expect the camera
	// to see both - and we likely don't expect either of them to be entirely visible since we'll get end cap segments in the actual view -
	public float GetPercentOfSeamVisibleInImage()
	{
		UpdateEdge();
		Vector3 imagePt1 = edge.pt1;
		Vector3 imagePt2 = edge.pt2;
		// Clips pt2 toward pt1 first; only if that fails is pt1 clipped toward pt2. If neither
		// clips, the result is 1.
		if (!ConstrainLineToFrustrum(imagePt1, ref imagePt2))
		{
			// then pt1 must be on, or in, the view port for us to be done
			ConstrainLineToFrustrum(imagePt2, ref imagePt1);
		}
		float totalLength = (edge.pt1 - edge.pt2).magnitude;
		float visLength = (imagePt1 - imagePt2).magnitude;
		// A zero-length edge reports 0 rather than dividing by zero.
		if (totalLength > 0.0f)
		{
			float percentage = visLength / totalLength;
			return percentage;
		}
		return 0.0f;
	}

	// truncate end of segment to frustrum of camera if the points defining the segment don't intersect the view port
	// returns true if there is a line left, and both points are within the frustrum and therefore convertible to image space
	// returns false if there is no line to render.
	public bool EdgeToImageSpaceSegment(ref LineSegment segment, Vector2 imageDims)
	{
		if (translator == null)
		{
			return false;
		}
		UpdateEdge();
		Vector3 imagePt1 = edge.pt1;
		Vector3 imagePt2 = edge.pt2;
		if (!ConstrainLineToFrustrum(imagePt1, ref imagePt2))
		{
			// then pt1 must be on, or in, the view port for us to be done
			ConstrainLineToFrustrum(imagePt2, ref imagePt1);
		}
		Vector3 vport1 = translator.WorldToViewportPoint(imagePt1);
		Vector3 vport2 = translator.WorldToViewportPoint(imagePt2);
		// Viewport y grows upward while image rows grow downward. Example: viewport (0.25, 0.8) in
		// a 640x480 image gives (160, 96).
		vport1.y = 1 - vport1.y;
		vport2.y = 1 - vport2.y;
		vport1.x = vport1.x*imageDims.x;
		vport1.y = vport1.y*imageDims.y;
		vport2.x = vport2.x*imageDims.x;
		vport2.y = vport2.y*imageDims.y;
		segment.SetPointsFromVector2(new Vector2(vport1.x, vport1.y), new Vector2(vport2.x, vport2.y));
		return true;
	}

	/// <summary>
	/// Casts a ray from pt1 toward pt2 against each frustum plane that pt1 is on the positive side
	/// of. It keeps the nearest hit that lies before pt2. pt1 is never changed.
	/// </summary>
	private bool ConstrainLineToFrustrum(Vector3 pt1, ref Vector3 pt2)
	{
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(translator);
		bool intersects = false;
		float closest = float.MaxValue;
		float dist = (pt2 - pt1).magnitude;
		for (int i = 0; i < planes.Length; i++)
		{
			float intersection = 0.0f;
			Ray r = new Ray(pt1, (pt2 - pt1));
			planes[i].Raycast(r, out intersection);
			bool inside = planes[i].GetSide(pt1);
			if (intersection > 0.0 && intersection < closest && intersection < dist && inside)
			{
				closest = intersection;
				intersects = true;
			}
		}
		if (intersects)
		{
			Vector3 constrained = (pt2 - pt1);
			constrained.Normalize();
			constrained *= closest;
			Vector3 intersection = pt1 + constrained;

			// ensure the intersection is towards the translator
			var toTranslator = translator.transform.position - intersection;
			toTranslator.Normalize();
			var frontness = Vector3.Dot(translator.transform.forward, toTranslator);
			// The clipped point replaces pt2 only if it is not behind the camera. Otherwise the
			// segment is left as is and false is returned.
			if (frontness <= 0)
			{
				pt2 = intersection;
				return true;
			}
		}
		return false;
	}

	private bool ViewportPointOutsideCamera(Vector3 pt)
	{
		if (pt.x < 0.0f
		 || pt.x > 1.0f
		 || pt.y < 0.0f
		 || pt.y > 1.0f)
		{
			return true;
		}

		return false;
	}

	public static Dictionary<EdgeType.EdgeCode, RoomSeamProxy> CreateSeams(Dictionary<SurfaceManager.SurfaceType, SurfaceManager> surfaces, Camera camera)
	{
		Dictionary<EdgeType.EdgeCode, RoomSeamProxy> returnValue = new Dictionary<EdgeType.EdgeCode, RoomSeamProxy>();
		foreach (EdgeType.EdgeCode segmentCode in Enum.GetValues(typeof(EdgeType.EdgeCode)))
		{
			if (segmentCode == EdgeType.EdgeCode.Unknown)
			{
				continue;
			}
			// The value is null when a wall is missing.
			returnValue.Add(segmentCode, CreateRoomSeam(surfaces, camera, segmentCode));
		}
		return returnValue;
	}

	public static RoomSeamProxy CreateRoomSeam(Dictionary<SurfaceManager.SurfaceType, SurfaceManager> surfaces, Camera roomCamera, EdgeType.EdgeCode code)
	{
		if (!surfaces.ContainsKey(SurfaceManager.SurfaceType.BACKWALL)
		    || !surfaces.ContainsKey(SurfaceManager.SurfaceType.LEFTWALL)
		    || !surfaces.ContainsKey(SurfaceManager.SurfaceType.RIGHTWALL))
		{
			Debug.LogError("Cannot contstruct RoomSeamProxy - missing Back or Right or Left surface");
			return null;
		}
		var backWallManager = surfaces[SurfaceManager.SurfaceType.BACKWALL];
		// Left ceiling and floor seams use the left wall, right ceiling and floor use the right
		// wall, and all other codes use the back wall.
		var surfaceManager =
			code == EdgeType.EdgeCode.LeftCeiling || code == EdgeType.EdgeCode.LeftFloor
			? surfaces[SurfaceManager.SurfaceType.LEFTWALL]
			: (code == EdgeType.EdgeCode.RightCeiling || code == EdgeType.EdgeCode.RightFloor
				? surfaces[SurfaceManager.SurfaceType.RIGHTWALL]
				: backWallManager);
		return new RoomSeamProxy(surfaceManager.transform,
											 backWallManager.transform,
											 roomCamera,
											 new EdgeType(code));
	}

	private void UpdateEdge()
	{
		const float scale = 5.0f; // pretend the corners are a few times bigger

		// Without both transforms and a parent, the points stay as they were: zero for a new
		// proxy. Unlisted codes also leave them unchanged.
		if (backWalltransform != null && surfaceTransform != null && backWalltransform.parent != null)
		{
			// Corners are the back wall's local position plus or minus 5 times localScale x
			// horizontally and z vertically. Example: position 0 and scale (2,1,1.5) give tl =
			// (-10, 7.5, 0).
			Vector3 tl = backWalltransform.localPosition + new Vector3(-backWalltransform.localScale.x * scale, backWalltransform.localScale.z * scale, 0.0f);
			Vector3 tr = backWalltransform.localPosition + new Vector3(backWalltransform.localScale.x * scale, backWalltransform.localScale.z * scale, 0.0f);
			Vector3 bl = backWalltransform.localPosition + new Vector3(-backWalltransform.localScale.x * scale, -backWalltransform.localScale.z * scale, 0.0f);
			Vector3 br = backWalltransform.localPosition + new Vector3(backWalltransform.localScale.x * scale, -backWalltransform.localScale.z * scale, 0.0f);

			Transform parent = backWalltransform.parent;
			switch (edge.edgeType.Code)
			{
				case EdgeType.EdgeCode.BackCeiling:
					edge.pt1 = parent.TransformPoint(tl);
					edge.pt2 = parent.TransformPoint(tr);
					break;
				case EdgeType.EdgeCode.BackFloor:
					edge.pt1 = parent.TransformPoint(bl);
					edge.pt2 = parent.TransformPoint(br);
					break;
				case EdgeType.EdgeCode.LeftBack:
					edge.pt1 = parent.TransformPoint(tl);
					edge.pt2 = parent.TransformPoint(bl);
					break;
				case EdgeType.EdgeCode.LeftCeiling:
					{
						// Side seams run from the back corner along -z for 10 times the side
						// wall's localScale x.
						Vector3 edgePt2 = tl + new Vector3(0, 0, -surfaceTransform.localScale.x * scale * 2);
						edge.pt1 = parent.TransformPoint(tl);
						edge.pt2 = parent.TransformPoint(edgePt2);
					}
					break;
				case EdgeType.EdgeCode.LeftFloor:
					{
						Vector3 edgePt2 = bl + new Vector3(0, 0, -surfaceTransform.localScale.x * scale * 2);
						edge.pt1 = parent.TransformPoint(bl);
						edge.pt2 = parent.TransformPoint(edgePt2);
					}
					break;
				case EdgeType.EdgeCode.RightBack:
					edge.pt1 = parent.TransformPoint(tr);
					edge.pt2 = parent.TransformPoint(br);
					break;
				case EdgeType.EdgeCode.RightCeiling:
					{
						Vector3 edgePt2 = tr + new Vector3(0, 0, -surfaceTransform.localScale.x * scale * 2);
						edge.pt1 = parent.TransformPoint(tr);
						edge.pt2 = parent.TransformPoint(edgePt2);
					}
					break;
				case EdgeType.EdgeCode.RightFloor:
					{
						Vector3 edgePt2 = br + new Vector3(0, 0, -surfaceTransform.localScale.x * scale * 2);
						edge.pt1 = parent.TransformPoint(br);
						edge.pt2 = parent.TransformPoint(edgePt2);
					}
					break;
			}
		}
	}
}
