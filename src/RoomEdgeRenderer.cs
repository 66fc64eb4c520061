using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Utility class to display Room Object Edges.
/// It uses the LineRenderers found in its children as the visible edges.
/// When you call UpdateRenderers with a list of RoomEdgeSegments, 
/// it copies those points into its edge renderers.  It can also hide
/// a desired edge by using the HiddenEdge field.
/// </summary>
public class RoomEdgeRenderer : MonoBehaviour
{
	public Material EdgeMaterial;
	public float DefaultEdgeWidth;
	public float RotatingEdgeWidth;
	public float DimensionEdgeWidth;

	public Color EdgeColorEditBox;
	public Color EdgeColorDimensionBox;

	LineRenderer[] visibleEdges;
 
	private bool dontRender = false;
	/// <summary>
	/// While set, UpdateRenderers returns early, so edges keep their last positions until rendering
	/// is turned back on.
	/// </summary>
	public bool DontRender
	{
		get	{ return dontRender; }
		set
		{
			dontRender = value;
			foreach (var line in VisibleEdges)
			{
				line.enabled = !dontRender;
			}
		}
	}

	public void OnEditingBox()
	{
		EdgeColor = EdgeColorEditBox;
	}

	public void OnEditingDimensions()
	{
		EdgeColor = EdgeColorDimensionBox;
	}

	Color edgeColor;
	public Color EdgeColor
	{
		get { return edgeColor; }
		set { edgeColor = value; }
	}

	EdgeType hiddenEdge = new EdgeType();
	public EdgeType HiddenEdge
	{
		get { return hiddenEdge; }
		set { hiddenEdge = value; }
	}

	protected LineRenderer[] VisibleEdges
	{
		get
		{
			if (visibleEdges == null)
			{
				// Cached on first use, so LineRenderers added to children later are never picked
				// up.
				visibleEdges = gameObject.GetComponentsInChildren<LineRenderer>();				
			}
			return visibleEdges;
		}
	}

 	public void UpdateRenderers(List<RoomEdgeSegment> edges)
 	{
 		if (DontRender) { return; }

		// Renderers beyond the segment count are deactivated, and segments beyond the renderer
		// count are dropped.
		for (int i = 0; i < VisibleEdges.Length; ++i)
		{
			if (i > edges.Count - 1)
			{
				VisibleEdges[i].gameObject.SetActive(false);
			}
			else
			{
				VisibleEdges[i].gameObject.SetActive(true);
 				Vector3[] pts = new Vector3[2]{edges[i].pt1, edges[i].pt2};
 				VisibleEdges[i].useWorldSpace = false;
 				VisibleEdges[i].numPositions = 2;
 				VisibleEdges[i].SetPositions(pts);
				VisibleEdges[i].sharedMaterial = EdgeMaterial;
				// This sets the color on the shared material, so every renderer using EdgeMaterial
				// shows the latest EdgeColor.
				VisibleEdges[i].sharedMaterial.color = EdgeColor;
				// A hidden segment still uses its renderer slot, which is just deactivated.
				if (edges[i].edgeType == HiddenEdge)
				{
					VisibleEdges[i].gameObject.SetActive(false);
				}
				else
				{
					VisibleEdges[i].gameObject.SetActive(true);
				}
			}
		}
 	}
}


public class RoomEdgeSegment
{
	public Vector3 pt1;
	public Vector3 pt2;
	public EdgeType edgeType;

	public RoomEdgeSegment(Vector3 p1, Vector3 p2, EdgeType type)
	{
		pt1 = p1;
		pt2 = p2;
		edgeType = type;
	}

	public float Length
	{
		get
		{
			return (pt1-pt2).magnitude;
		}
	}
}
