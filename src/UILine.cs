/*
 * Keeps a list of OpenCV points and mirrors it into the required UILineRenderer as a Vector2
 * array, hiding the renderer while there are fewer than two points. The CVPoints setter copies
 * incoming points, Reset resizes the rect and seeds points, and AddUIPoint appends one. Each of
 * them ends in UpdateLine, which rebuilds the renderer's array. Coordinates pass through
 * unchanged, narrowed only from double to float.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using OpenCVForUnity;

[RequireComponent (typeof(UILineRenderer))]
public class UILine : MonoBehaviour
{
    public Color LineColor {
        get {
            return LineRenderer.color;
        }
        set {
            LineRenderer.color = value;
        }
    }

    public float Thickness {
        get {
            return LineRenderer.LineThickness;
        }
        set {
            LineRenderer.LineThickness = value;
        }
    }

    /// <summary>
    /// The getter returns the live list, so changing it directly redraws nothing until UpdateLine
    /// runs.
    /// </summary>
    public virtual List<OpenCVForUnity.Point> CVPoints {
        get {
            return cvPoints;
        }

        set {
            // Each point is copied into a new Point, so later changes to the caller's points do
            // not move the line. Null gives an empty list and hides the line.
            cvPoints = new List<OpenCVForUnity.Point>();
            if (value == null)
            {
                UpdateLine ();
                return;
            }
            for (int i = 0; i < value.Count; ++i)
            {
                cvPoints.Add (new OpenCVForUnity.Point(value[i].x, value[i].y));
            }
            UpdateLine ();
        }
    }

    private List<OpenCVForUnity.Point> cvPoints = new List<OpenCVForUnity.Point> ();

    protected UILineRenderer lineRenderer;
    protected UILineRenderer LineRenderer {
        get {
            if (this.lineRenderer == null) {
                this.lineRenderer = this.gameObject.GetComponent<UILineRenderer>();
            }
            return this.lineRenderer;
        }
    }

    protected OpenCVForUnity.Point tempCVPoint = new OpenCVForUnity.Point (0, 0);

    /// <summary>
    /// Sets sizeDelta and replaces all points. Passing no starting points clears the line.
    /// </summary>
    public void Reset (float width, float height, UnityEngine.Vector2[] startingUIPoints = null)
    {
        RectTransform rt = (RectTransform)transform;
        rt.sizeDelta = new UnityEngine.Vector2 (width, height);

        List<OpenCVForUnity.Point> cvPoints = null;
        if (startingUIPoints != null) {
            cvPoints = new List<OpenCVForUnity.Point> ();
            for (int i = 0; i < startingUIPoints.Length; ++i) {
                cvPoints.Add (new OpenCVForUnity.Point ((double)startingUIPoints [i].x, (double)startingUIPoints [i].y));
            }
        }

        this.CVPoints = cvPoints;
    }

    public virtual void AddUIPoint (UnityEngine.Vector2 atPosition)
    {
        OpenCVForUnity.Point newPoint = new OpenCVForUnity.Point ((double)atPosition.x, (double)atPosition.y);
        // Appends to the live list, then redraws.
        this.CVPoints.Add (newPoint);
        this.UpdateLine ();
    }


    public virtual void UpdateLine ()
    {
        List<UnityEngine.Vector2> points = UIPointList ();

        // A single point cannot form a segment, so the renderer is disabled rather than left
        // showing old points.
        if (points == null || points.Count < 2) {
            LineRenderer.enabled = false;
            return;
        }
        LineRenderer.enabled = true;
        LineRenderer.Points = points.ToArray ();
        // Marks the mesh for rebuild so the new points are drawn.
        LineRenderer.SetVerticesDirty ();
    }

    public virtual List<UnityEngine.Vector2> UIPointList () {

        List<UnityEngine.Vector2> pointList = new List<UnityEngine.Vector2> ();

        for (int i = 0; i < CVPoints.Count; ++i) {
            // Doubles are narrowed to float here, which can lose precision on very large values.
            pointList.Add (new UnityEngine.Vector2 ((float)CVPoints [i].x, (float)CVPoints [i].y));
        }
        return pointList;
    }
}
