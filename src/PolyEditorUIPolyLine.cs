/*
 * Adapts Unity UI positions to a PolyLine of OpenCV points and redraws the rendered line after
 * each edit.
 */
using UnityEngine;
using System.Collections.Generic;
using OpenCVForUnity;
using UnityEngine.UI.Extensions;

[RequireComponent(typeof(UILineRenderer))]
public class PolyEditorUIPolyLine : UILine
{
    public List<OpenCVForUnity.Point> PolyPoints {
        get {
            return this.CVPoints;
        }
        set {
            this.CVPoints = value;
        }
    }

    /// <summary>
    /// PolyPoints and CVPoints both read and write the inner poly's list; assigning it triggers a
    /// redraw.
    /// </summary>
    public override List<OpenCVForUnity.Point> CVPoints {
        get {
            return this.Poly.Points;
        }
        set {
            this.Poly.Points = value;
            UpdateLine ();
        }
    }

    protected PolyLine poly = null;

    public PolyLine Poly
    {
        get
        {
            if (poly == null)
            {
                poly = new PolyLine();
            }
            return poly;
        }
        // Copies the points of the given poly into the existing instance instead of replacing it;
        // null clears the points.
        set
        {
            if (value == null) {
                Poly.Points = null;
            } else {
                Poly.Points = value.Points;
            }
            UpdateLine ();
        }
    }

    public void SetSelected (int index){
        Poly.SelectedIndex = index;
    }

    /// <summary>
    /// Reuses the inherited tempCVPoint instead of allocating a Point for each hit test.
    /// </summary>
    public bool SetSelected (Vector2 atPosition, float selectDist)
    {
        tempCVPoint.x = atPosition.x;
        tempCVPoint.y = atPosition.y;

        return Poly.SetSelected (tempCVPoint, selectDist);                
    }

    /// <summary>
    /// First tries to append within minDistToAdd; if that fails, it inserts next to the two closest
    /// vertices. Returns false only when no such pair is found.
    /// </summary>
    public bool AddUIPoint (Vector2 atPosition, float minDistToAdd)
    {
        OpenCVForUnity.Point pt = new OpenCVForUnity.Point (atPosition.x, atPosition.y);

        bool added = Poly.AddPoint (pt, minDistToAdd, true); // add to end if we should
        if (added) {
            UpdateLine ();
            return true;
        }

        int firstIndex = -1;
        int secondIndex = -1;
        if (Poly.TwoClosestPointsTo (pt, ref firstIndex, ref secondIndex)) {
            // Adjacent closest vertices, e.g. 2 and 3, get the new point at index 3, between them;
            // otherwise, as with the pair 0 and 4 across the closing edge, it goes in at the first
            // index.
            if (firstIndex == (secondIndex - 1)) {
                Poly.InsertPointAt (pt, secondIndex, true);                
            } else {
                Poly.InsertPointAt (pt, firstIndex, true);                
            }
            UpdateLine ();
            return true;
        }
        return false;
    }

    public void RemoveSelected ()
    {
        Poly.RemoveSelected ();
        UpdateLine ();
    }

    public void MoveSelected (Vector2 toPosition)
    {
        OpenCVForUnity.Point pt = new OpenCVForUnity.Point (toPosition.x, toPosition.y);
        Poly.MoveSelected (pt);
        UpdateLine ();
    }

    /// <summary>
    /// The repeated first point closes the drawn outline, so callers that map controls to vertices
    /// must skip the last entry.
    /// </summary>
    public override List<Vector2> UIPointList ()
    {
        List<Vector2> uiPoints = base.UIPointList ();
        // close the polygon by repeating the first point
        if (PolyPoints.Count > 2) {
            uiPoints.Add (uiPoints [0]);
        }
        return uiPoints;
    }
}
