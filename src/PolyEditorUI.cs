/*
 * Runs an on-screen polygon editor over an image overlay: touches select, add, drag and delete
 * vertices of a PolyEditorUIPolyLine, and each vertex has a control-point object stored at the
 * same index. Points are kept in rect coordinates measured from the bottom-left, so y grows
 * upward. A press selects a nearby vertex or inserts a new one, a drag moves the selected vertex
 * (optionally keeping the shape convex), and a release removes it if it sits close to a neighbour.
 * Listeners get OnPolyChanged (throttled during drags), OnPolyDone and OnPolyCancel. An optional
 * RemoteEditor mirrors this one by receiving 0..1 normalized points plus control-point states.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using OpenCVForUnity;
using System.Collections.Generic;

[RequireComponent(typeof(PolyEditorUIPolyLine))]
public class PolyEditorUI : TouchableImageOverlay
{
    public delegate void PolyEditorDoneDelegate ();
    public PolyEditorDoneDelegate OnPolyDone;
    public delegate void PolyEditorPolyChangedDelegate ();
    public PolyEditorPolyChangedDelegate OnPolyChanged;
    public delegate void PolyEditorCancelDelegate ();
    public PolyEditorCancelDelegate OnPolyCancel;
    
    [Tooltip ("Container for apply/cancel controls. Set to null if you don't have/want one (i.e. if you control this editor remotely)")]
    public GameObject PolyCloseControls; 

    public PolyEditorUIPolyLine PolyLine;
    [Tooltip ("Time in seconds between update delegate calls")]
    public float PolyChangeUpdateDelay = 0.25f;
    /// <summary>
    /// Time.time of the last throttled change notification during a drag; compared with
    /// PolyChangeUpdateDelay in OnDrag.
    /// </summary>
    protected float lastPolyChangeUpdate = 0;

    public float LineThickness;
    public Color LineColor;

    [Tooltip ("Target size of control points - normal screen")]
    public float ControlPointSize = 55;
    [Tooltip ("Target size of control points - small screen")]
    public float ControlPointSizeSmallScreen = 25;


    [Tooltip ("Points for initial poly (or reset poly) in coords relative to overall size (0..1)")]
    public Vector2[] RectRelativeStartingPoly;
    [Tooltip ("Prefab for poly control points. Set to null to have no control points")]
    public GameObject ControlPointPrefab;

    [Tooltip ("Can the user add points to this poly")]
    public bool AllowAdding;
    [Tooltip ("Can the user delete points from this poly")]
    public bool AllowDeletion;
    [Tooltip ("Whether to enforce covexity")]
    public bool RequireConvex;

    public Transform ControlPointParent;
    protected List<PolyEditorUIControlPoint> controlPoints;
    protected PolyEditorUIControlPoint selectedControlPoint = null;

    [Tooltip ("Distance from control point for selection as % of control point size")]
    public float SelectDistRatio = 0.6f;
    [Tooltip ("Distance from control point for deletion as % of control point size")]
    public float DeleteDistRatio = 0.55f;
    [Tooltip ("Distance from line adding as % of control point size. Set this very large if you want to *always* add on click.")]
    public float AddDistRatio = 0.6f;

    [Tooltip ("Margins as a percentage of overall editor size. x=left/top; y=right/bottom")]
    public Vector2 HorizontalControlMargins = new Vector2(0.05f, 0.05f);
    public Vector2 VerticalControlMargins = new Vector2(0.05f, 0.1f);


    [Tooltip ("Outline color for control points")]
    public Color ControlPointOutlineColor;
    [Tooltip ("Default fill for control points")]
    public Color ControlPointDefaultFill;
    [Tooltip ("Fill color that indicates point will be deleted on release")]
    public Color ControlPointDeleteStateFill;
    [Tooltip ("Fill color that indicates selected state")]
    public Color ControlPointSelectedStateFill;


    /// <summary>
    /// When set, every structural change and throttled drag step is pushed to this editor through
    /// SetPolyPoints, and ReInit is forwarded to it.
    /// </summary>
    protected PolyEditorUI remoteEditor = null;

    /// <summary>
    /// Cursor position as a fraction of the rect size, e.g. a point at (100,50) in a 400x200 rect
    /// gives (0.25,0.25).
    /// </summary>
    protected Vector2 lastCursorPointNormalized = Vector2.zero;
    /// <summary>
    /// Last result of TopLeftBasedClockwisePoly: y flipped to a top-left origin and, for convex
    /// shapes, sorted clockwise.
    /// </summary>
    protected List<OpenCVForUnity.Point> latestTLPoly;

    public float PolyLineScale = 1.0f;

    public PolyEditorUI()
    {
    }

    public PolyEditorUI RemoteEditor {
        get {
            return remoteEditor;
        }
        set {
            remoteEditor = value;
        }
    }

    protected float ControlPointDiameter {
        get {
            if (UIUtils.IsWideScreen()) {
                return ControlPointSizeSmallScreen;
            }
            return ControlPointSize;
        }
    }

    /// <summary>
    /// Lazily creates an empty list, so readers get an empty list rather than null before any poly
    /// has been built.
    /// </summary>
    public List<OpenCVForUnity.Point> LatestPoly {
        get {
            if (latestTLPoly == null) {
                latestTLPoly = new List<OpenCVForUnity.Point>();
            }
            return latestTLPoly;
        }
        protected set {
            latestTLPoly = value;
        }
    }

    /// <summary>
    /// Pick radius around a vertex, scaled from ControlPointSize; e.g. 55 * 0.6 = 33 units.
    /// </summary>
    protected float SelectDist {
        get {
            return ControlPointSize * SelectDistRatio;
        }
    }

    protected float DeleteDist {
        get {
            return ControlPointSize * DeleteDistRatio;
        }
    }

    protected float AddDist {
        get {
            return ControlPointSize * AddDistRatio;
        }
    }

    protected List<PolyEditorUIControlPoint> ControlPoints {
        get {
            if (controlPoints == null) {
                controlPoints = new List<PolyEditorUIControlPoint>();
            }
            return controlPoints;
        }
    }
    
    /// <summary>
    /// Always resets to the starting poly first. If a poly is given, it then replaces that poly,
    /// rebuilds the control points, refreshes LatestPoly and pushes the result to the remote
    /// editor.
    /// </summary>
    public virtual void ForceReInit (List<Vector2> startWithUIPoly = null)
    {
        ReInit ();

        if (startWithUIPoly != null) {
            // note: we're assuming we start pivoted in the center                      
            float width = rectTransform.rect.width;
            float height = rectTransform.rect.height;
            PolyLine.Reset (width, height, startWithUIPoly.ToArray ());
            ClearControlPoints ();
            InitControlPoints ();
            ShowControls ();
            RepositionControlPoints ();
            TopLeftBasedClockwisePoly ();

            if (RemoteEditor != null) {
                RemoteEditor.SetPolyPoints (NormalizePoints (PolyLine.PolyPoints), PointStates);
            }
        }
    }

    /// <summary>
    /// Restores the starting state: line styling, hidden apply/cancel controls, the starting poly,
    /// and fresh control points. It also cascades to the remote editor so both show the same reset
    /// shape.
    /// </summary>
    protected override void ReInit ()
    {
        base.ReInit ();

        PolyLine.LineColor = LineColor;

        PolyLine.Thickness = LineThickness;
        
        if (PolyCloseControls != null) {
            PolyCloseControls.SetActive (false);
        }

        float width = rectTransform.rect.width;
        float height = rectTransform.rect.height;
        Vector2[] startPoly = null;
        // Relative starting points are scaled by rect size, e.g. (0.5,0.25) in a 400x200 rect
        // becomes (200,50). An empty array leaves startPoly null for PolyLine.Reset.
        if (RectRelativeStartingPoly.Length > 0) {
            startPoly = new Vector2[RectRelativeStartingPoly.Length];
            for (int i = 0; i < RectRelativeStartingPoly.Length; ++i) {
                startPoly [i] = new Vector2 (RectRelativeStartingPoly [i].x * width, RectRelativeStartingPoly [i].y * height);
            }
        }
        PolyLine.Reset (width, height, startPoly);

        InitControlPoints ();
        ShowControls ();

        if (RemoteEditor != null) {
            RemoteEditor.ReInit ();        
        }
    }

    /// <summary>
    /// Handles a drag: it grows a single-point poly into an edge, moves the selected vertex,
    /// updates its control point's look, and sends throttled change notifications.
    /// </summary>
    public override void OnDrag (Vector2 position)
    {
        if (!ValidateDrag (position)) {
            return;
        }

        // With only one vertex, the drag itself appends a second one and selects it, so the first
        // stroke draws an edge instead of moving the lone point.
        if ((PolyLine.PolyPoints.Count == 1)) {// dragging first new point
            Vector2 uipoint = Vector2.zero;
            if (GetPositionInEditor (position, out uipoint)) {
                PolyLine.AddUIPoint (uipoint);
                PolyLine.Poly.SelectedIndex = PolyLine.PolyPoints.Count - 1;
                RepositionControlPoints ();
                // add control onto selected
                if ((PolyLine.Poly.SelectedIndex >= 0) && (PolyLine.Poly.SelectedIndex < ControlPoints.Count)) {
                    selectedControlPoint = ControlPoints [PolyLine.Poly.SelectedIndex];
                    selectedControlPoint.State = PolyEditorUIControlPoint.ControlPointState.Selected;
                    selectedControlPoint.transform.SetAsLastSibling ();
                }

                if (OnPolyChanged != null) {
                    TopLeftBasedClockwisePoly ();
                    OnPolyChanged ();
                }
            }
        }

        // Nothing moves unless a press in OnPointerDown, or the branch above, selected a vertex.
        if (PolyLine.Poly.SelectedIndex >= 0) {
            Vector2 uipoint = Vector2.zero;
            
            if (GetPositionInEditor (position, out uipoint)) {
                this.lastCursorPointNormalized.x = uipoint.x / rectTransform.rect.width;
                this.lastCursorPointNormalized.y = uipoint.y / rectTransform.rect.height;

                // The move is applied first and then tested, because the convexity check runs on
                // the actual point list; a failing move is undone and the rest of the drag step is
                // skipped.
                if (RequireConvex) {
                    // store start point
                    OpenCVForUnity.Point origPt = PolyLine.Poly.SelectedPoint;
                    Vector2 origUIPt = new Vector2 ((float)origPt.x, (float)origPt.y);
                
                    // move 
                    PolyLine.MoveSelected (uipoint);
                    if (!CVUtils.IsConvex (PolyLine.Poly.Points)) {
                        // revert
                        PolyLine.MoveSelected (origUIPt);
                        return;
                    }
                } else {
                    PolyLine.MoveSelected (uipoint);
                }
            
                if (selectedControlPoint != null) {
                    // Marks the point with the delete colour under the same rule OnPointerUp uses
                    // to remove it: deletion allowed, within DeleteDist of a neighbour, and more
                    // than three vertices left.
                    if (AllowDeletion && (PolyLine.Poly.DistanceFromSelectedToNearestNeighbor () < DeleteDist) && (PolyLine.PolyPoints.Count > 3)) {
                        selectedControlPoint.State = PolyEditorUIControlPoint.ControlPointState.Deletable;
                    } else {
                        selectedControlPoint.State = PolyEditorUIControlPoint.ControlPointState.Selected;                       
                    }

                    // center on point
                    Vector2 anchoredPos = AnchoredPositionForChildControl (uipoint);
                    ((RectTransform)selectedControlPoint.transform).anchoredPosition = anchoredPos;
                }

                // Throttle: with a 0.25 s delay and a last update at 10.0, listeners and the
                // remote editor are next updated only once Time.time exceeds 10.25.
                if (Time.time > lastPolyChangeUpdate + PolyChangeUpdateDelay) {
                    if (OnPolyChanged != null) {
                        TopLeftBasedClockwisePoly ();
                        OnPolyChanged ();
                    }

                    // update remote editor
                    if (RemoteEditor != null) {
                        RemoteEditor.SetPolyPoints (NormalizePoints (PolyLine.PolyPoints), PointStates);
                    }   

                    lastPolyChangeUpdate = Time.time;
                }    
            }
        }
    }

    /// <summary>
    /// States listed in control-point order, so index i matches vertex i in the list sent to a
    /// remote editor.
    /// </summary>
    private List<PolyEditorUIControlPoint.ControlPointState> PointStates {
        get {
            List<PolyEditorUIControlPoint.ControlPointState> states = new List<PolyEditorUIControlPoint.ControlPointState> ();
            foreach (PolyEditorUIControlPoint controlPoint in ControlPoints) {
                states.Add (controlPoint.State);
            }
            return states;
        }
    }

    /// <summary>
    /// Builds new Point objects holding 0..1 fractions, e.g. (200,50) in a 400x200 rect becomes
    /// (0.5,0.25). The fresh copies matter because SetPolyPoints on the receiver scales the list in
    /// place and keeps it.
    /// </summary>
    private List<OpenCVForUnity.Point> NormalizePoints (List<OpenCVForUnity.Point> pts)
    {
        List<OpenCVForUnity.Point> normalized = new List<OpenCVForUnity.Point> (pts.Count);
        double width = rectTransform.rect.width;
        double height = rectTransform.rect.height;
        for (int i=0; i<pts.Count; ++i) {
            normalized.Add (new OpenCVForUnity.Point (pts [i].x / width, pts [i].y / height));
        }
        return normalized;
    }

    /// <summary>
    /// Handles a press: it selects the vertex within SelectDist, or if none is that close and
    /// adding is allowed, inserts a new vertex. Apply/cancel controls are hidden until release.
    /// </summary>
    public override void OnPointerDown (Vector2 position)
    {
        if (!ValidatePointerDown (position)) {
            return;
        }

        base.OnPointerDown (position); // sets touches
        
        if (PolyCloseControls != null) {
            PolyCloseControls.SetActive (false);
        }

        Vector2 uipoint = Vector2.zero;
        if (GetPositionInEditor (position, out uipoint)) {                                    
            this.lastCursorPointNormalized.x = uipoint.x / rectTransform.rect.width;
            this.lastCursorPointNormalized.y = uipoint.y / rectTransform.rect.height;
            Debug.Log ("Try to select point near: " + uipoint.ToString ());

            if (PolyLine.SetSelected (uipoint, SelectDist)) {       
                Debug.Log ("Selected point: " + uipoint.ToString ());

                if ((PolyLine.Poly.SelectedIndex >= 0) && (PolyLine.Poly.SelectedIndex < ControlPoints.Count)) {
                    selectedControlPoint = ControlPoints [PolyLine.Poly.SelectedIndex];
                    selectedControlPoint.State = PolyEditorUIControlPoint.ControlPointState.Selected;
                    selectedControlPoint.transform.SetAsLastSibling ();
                }
            } else {
                // AddUIPoint can append or insert between existing vertices, so
                // RepositionControlPoints re-places every control by index and creates the missing
                // one before the selection is looked up.
                if (AllowAdding && PolyLine.AddUIPoint (uipoint, AddDist)) {
                    RepositionControlPoints ();
                    if ((PolyLine.Poly.SelectedIndex >= 0) && (PolyLine.Poly.SelectedIndex < ControlPoints.Count)) {
                        selectedControlPoint = ControlPoints [PolyLine.Poly.SelectedIndex];
                        selectedControlPoint.State = PolyEditorUIControlPoint.ControlPointState.Selected;
                        selectedControlPoint.transform.SetAsLastSibling ();
                    }

                    if (OnPolyChanged != null) {
                        TopLeftBasedClockwisePoly ();
                        OnPolyChanged ();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends an edit by removing the selected vertex if it was dropped next to a neighbour. It then
    /// clears selection state on both the control point and the poly, and shows the apply/cancel
    /// controls again.
    /// </summary>
    public override void OnPointerUp (Vector2 position)
    {
        if (!ValidatePointerUp (position)) {
            return;
        }

        base.OnPointerUp (position);       
        
        // Uses the raw position passed in, unlike the press and drag handlers, which convert
        // through GetPositionInEditor first.
        this.lastCursorPointNormalized.x = position.x / rectTransform.rect.width;
        this.lastCursorPointNormalized.y = position.y / rectTransform.rect.height;

        if ((PolyLine.Poly.SelectedIndex >= 0) && (AllowDeletion && (PolyLine.Poly.DistanceFromSelectedToNearestNeighbor () < DeleteDist)) && (PolyLine.Poly.Points.Count > 3)) {
            RemoveSelectedPoint ();
        }

        if (selectedControlPoint != null) {
            selectedControlPoint.State = PolyEditorUIControlPoint.ControlPointState.Default;
            selectedControlPoint = null;
        }
        PolyLine.Poly.UnSelect ();
        
        ShowControls ();
    }

    /// <summary>
    /// Places the apply/cancel controls at the poly centroid, clamped inside the margins. It only
    /// does this for a locally driven editor with at least three vertices.
    /// </summary>
    private void ShowControls ()
    {
        if (IsRemoteControlled || (PolyCloseControls == null)) {
            return;
        }

        if (PolyLine.PolyPoints.Count < 3) {
            PolyCloseControls.SetActive (false);
            return;
        }

        PolyCloseControls.SetActive (true);

        // anchor this one to the "top left" to simplify determining new aspect ratio area rects
        OpenCVForUnity.Point centroid = PolyLine.Poly.GetCentroid ();
        Vector2 uiCentroid = new Vector2 ((float)centroid.x, (float)centroid.y);
        Vector2 controlSize = ((RectTransform)PolyCloseControls.transform).rect.size;
        Vector2 ortographOverlaySize = rectTransform.rect.size;
        
        // ensure we are in bounds
        float leftMargin = ortographOverlaySize.x * HorizontalControlMargins.x;
        float rightMargin = ortographOverlaySize.x * HorizontalControlMargins.y;
        float topMargin = ortographOverlaySize.y * VerticalControlMargins.x;
        float bottomMargin = ortographOverlaySize.y * VerticalControlMargins.y;
        // Clamp example: width 400 with 0.05 margins gives 20 on each side; a control 100 wide
        // keeps x in [70, 330], so a centroid at 380 becomes 330. Max is applied last, so if the
        // range inverts, the lower bound wins.
        uiCentroid.x = Mathf.Max (0f + controlSize.x / 2.0f + leftMargin, Mathf.Min (ortographOverlaySize.x - controlSize.x / 2.0f - rightMargin, uiCentroid.x));

        // Because y grows upward, the bottom margin bounds the low end and the top margin bounds
        // the high end.
        uiCentroid.y = Mathf.Max (0f + controlSize.y / 2.0f + bottomMargin, Mathf.Min (ortographOverlaySize.y - controlSize.y / 2.0f - topMargin, uiCentroid.y));

        // offset to controls parent and center
        Vector2 anchoredPos = AnchoredPositionForChildControl (uiCentroid);
        ((RectTransform)PolyCloseControls.transform).anchoredPosition = anchoredPos;
    }

    /// <summary>
    /// Refreshes LatestPoly before notifying, so OnPolyDone handlers read the final shape.
    /// </summary>
    public void OnPolyApplySelected ()
    {
        TopLeftBasedClockwisePoly ();
        if (OnPolyDone != null) {
            OnPolyDone ();
        }
    }

    /// <summary>
    /// Cancel restores the starting poly (and the remote editor's) before listeners are told.
    /// </summary>
    public void OnPolyCancelSelected ()
    {
        ReInit ();
        if (OnPolyCancel != null) {
            OnPolyCancel ();
        }
    }

    /// <summary>
    /// Receiving side of remote mirroring. It scales the 0..1 points back to this rect's size in
    /// place, adopts that list as its own, re-places the controls, and copies states by index.
    /// Controls beyond the state list keep their current state.
    /// </summary>
    protected void SetPolyPoints (List<OpenCVForUnity.Point> points, List<PolyEditorUIControlPoint.ControlPointState> ptStates)
    {
        double width = rectTransform.rect.width;
        double height = rectTransform.rect.height;
        for (int i=0; i<points.Count; ++i) {
            points [i].x *= width;
            points [i].y *= height;
        }

        PolyLine.PolyPoints = points;
        RepositionControlPoints ();

        for (int i=0; i<ControlPoints.Count; ++i) {
            if (i < ptStates.Count) {
                ControlPoints [i].State = ptStates [i];
            }
        }
    }

    /// <summary>
    /// Produces the OpenCV-facing copy of the poly. Example: with height 200, y = 50 becomes 150.
    /// Non-convex shapes keep their vertex order because an angular sort around the mean could
    /// reorder their edges.
    /// </summary>
    protected List<OpenCVForUnity.Point> TopLeftBasedClockwisePoly ()
    {
        // flip to the "top left" coord sys as required by OpenCV to sort in GL
        List<OpenCVForUnity.Point> tlPoints = new List<OpenCVForUnity.Point> ();
        foreach (OpenCVForUnity.Point pnt in PolyLine.Poly.Points) {
            tlPoints.Add (new OpenCVForUnity.Point (pnt.x, rectTransform.rect.height - pnt.y));
        }

        if (CVUtils.IsConvex (PolyLine.Poly.Points)) {
            OpenCVForUnity.Point center = CVUtils.AveragePoint (tlPoints);
            tlPoints.Sort (new ClockwisePointComparer (center)); // can use this because we are convex
        }
        LatestPoly = tlPoints;
        // The returned list is the same instance stored in LatestPoly.
        return LatestPoly; // shallow copy
    }

    /// <summary>
    /// Rebuilds controls from scratch. The loop skips the last UI point, which is the closing
    /// repeat when there are more than two vertices. For smaller polys the following reposition
    /// call creates the control that was skipped.
    /// </summary>
    protected void InitControlPoints ()
    {
        ClearControlPoints ();

        List<Vector2> ctrlPoints = PolyLine.UIPointList ();
        for (int i = 0; i < ctrlPoints.Count-1; ++i) {
            AddPoint (ctrlPoints [i]);
        }
        RepositionControlPoints ();
    }

    /// <summary>
    /// Destroys every control object and drops the selection reference, since it would otherwise
    /// point at a destroyed object.
    /// </summary>
    private void ClearControlPoints ()
    {
        if (ControlPoints.Count > 0) {
            foreach (PolyEditorUIControlPoint cPoint in ControlPoints) {
                Destroy (cPoint.gameObject);
            }
            ControlPoints.Clear ();
            selectedControlPoint = null;
        }
    }

    /// <summary>
    /// Creates one control at the given rect position, styled from this editor's colours. With no
    /// prefab, no controls exist at all, and every later index lookup into ControlPoints is skipped
    /// by its range check.
    /// </summary>
    protected void AddPoint (Vector2 atPosition)
    {
        if (ControlPointPrefab == null) {
            return;
        }
      
        GameObject cPointObject = (GameObject)Instantiate (ControlPointPrefab, ControlPointParent);
        PolyEditorUIControlPoint cPoint = cPointObject.GetComponent<PolyEditorUIControlPoint> ();
     
        Vector2 anchoredPos = AnchoredPositionForChildControl (atPosition);
        ((RectTransform)cPoint.transform).anchoredPosition3D = new Vector3 (anchoredPos.x, anchoredPos.y, 0f);
        ((RectTransform)cPoint.transform).sizeDelta = new Vector2 (ControlPointSize, ControlPointSize); 
        cPoint.BorderColor = ControlPointOutlineColor;
        cPoint.BorderThickness = LineThickness;
        cPoint.DefaultCenterColor = ControlPointDefaultFill;
        cPoint.DeleteCenterColor = ControlPointDeleteStateFill;
        cPoint.SelectedCenterColor = ControlPointSelectedStateFill;

        cPoint.transform.localScale = Vector3.one;
        
        cPoint.State = PolyEditorUIControlPoint.ControlPointState.Default;

        ControlPoints.Add (cPoint);

        // Every added control re-sends the whole poly and state list to the remote editor.
        if (RemoteEditor != null) {
            RemoteEditor.SetPolyPoints (NormalizePoints (PolyLine.PolyPoints), PointStates);
        }
    }

    /// <summary>
    /// Converts a bottom-left based rect point to a pivot-relative anchored position. Example:
    /// pivot (0.5,0.5) in 400x200 gives offset (200,100), so (250,50) becomes (50,-50).
    /// </summary>
    protected Vector2 AnchoredPositionForChildControl (Vector2 relativePosition)
    {
        Vector2 pivotOffset = new Vector2 (rectTransform.pivot.x * rectTransform.rect.width, rectTransform.pivot.y * rectTransform.rect.height);
       
        return relativePosition - pivotOffset;
    }

  
    /// <summary>
    /// The control is removed before the vertex, so both lists lose the same index and stay
    /// aligned. The reposition then moves the remaining controls to the shifted vertices.
    /// </summary>
    protected void RemoveSelectedPoint ()
    {
        if (selectedControlPoint != null) {
            Destroy (selectedControlPoint.gameObject);
            ControlPoints.Remove (selectedControlPoint);
            selectedControlPoint = null;
        }
        PolyLine.RemoveSelected ();
        RepositionControlPoints ();
    }

    /// <summary>
    /// Moves control i onto vertex i and creates controls for any vertex that has none. An empty
    /// poly clears all controls.
    /// </summary>
    protected void RepositionControlPoints ()
    {
        List<Vector2> uipoints = PolyLine.UIPointList ();
        if (uipoints.Count == 0) {
            ClearControlPoints ();
            return;
        }

        if (ControlPointPrefab == null) {
            return;
        }

        // last one is a duplicate
        int lastIndex = uipoints.Count >= 3 ? uipoints.Count - 1 : uipoints.Count; 
        for (int i = 0; i < lastIndex; ++i) {
            if (i < ControlPoints.Count) {
                ((RectTransform)ControlPoints [i].transform).anchoredPosition = AnchoredPositionForChildControl (uipoints [i]);
                ControlPoints [i].DbgText.text = i.ToString ();
            } else {                
                AddPoint (uipoints [i]);
                ControlPoints [i].DbgText.text = i.ToString ();
            }
        }
    }
}
