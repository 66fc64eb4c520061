/*
 * Keeps an editable polygon in the pixel space of a width-by-height image and turns cursor down,
 * move and up events into select, drag, insert and delete operations on a PolyLine. It also draws
 * the outline and its nodes into an OpenCV Mat. OnCursorDown clamps the point, then starts the
 * polygon, selects a nearby node and records a drag offset, or inserts or appends a point.
 * OnCursorMove moves the selected node to the cursor plus that offset. OnCursorUp may delete the
 * selected node and then deselects it. The drag offset, last move point and PolyLine selection
 * carry over between calls, so the handlers expect down, move, up order.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine;
using OpenCVForUnity;

//Polygon Area describes to the editor what it should do in various situations.
//Its methods are called whenever certain events are triggered within the
//editor so that it can update any state information it might need to, and let 
//the editor know what it should happen.
public class PolygonArea
{
    public enum CheckResult
    {
        Apply,
        Cancel,
        None
    }

    /// <summary>
    /// Holds a single mode, which the constructor, Reset and the State setter all use.
    /// </summary>
    public enum EditMode
    {
        MovingOrAddingPoints
    }

    public const int DEFAULT_LINE_THICKNESS = 4;

    /// <summary>
    /// Radius in pixels of each node circle that Draw paints.
    /// </summary>
    public const int NODE_RADIUS = 12;
    private const double SNAP_TO_EDGE_DIST = 1;
    /// <summary>
    /// Largest cursor-to-node distance that SetSelected accepts in OnCursorDown.
    /// </summary>
    public const double DIST_TO_SELECT = 30;
    private const double POLY_CONTROL_SPACER = 5;
    /// <summary>
    /// Shared by Draw and OnCursorUp, so a node painted red while dragged is exactly the node that
    /// is removed on release.
    /// </summary>
    private const double DIST_TO_NEAREST_TO_DELETE = 15;
    /// <summary>
    /// Distance passed to AddPoint when OnCursorDown tries to insert a point into the outline.
    /// </summary>
    public const double DIST_TO_ADD_NEW_POINT = 50;
    private const double DIST_TO_REMOVE_POINT = 9;
    /// <summary>
    /// Cursor moves shorter than this many pixels since the last counted move are ignored by
    /// OnCursorMove.
    /// </summary>
    private const double DIST_TO_COUNT_POINT_MOVE = 1;
    private const double DIST_MIN_FOR_NODE_SEPERATION = 2;
    /// <summary>
    /// Horizontal margin that keeps the apply/cancel anchor away from the image's left and right
    /// edges.
    /// </summary>
    private const double MIN_DIST_ANCHOR_TO_EDGE_X = 100;
    /// <summary>
    /// The LS and SS margins are chosen by UIUtils.IsWideScreen. Wide screens use the SS values
    /// (150 top, 225 bottom) and other screens use the LS values (100 top, 125 bottom).
    /// </summary>
    private const double LS_DIST_ANCHOR_TO_EDGE_Y_TOP = 100;
    private const double SS_DIST_ANCHOR_TO_EDGE_Y_TOP = 150;
    private const double LS_DIST_ANCHOR_TO_EDGE_Y_BOT = 125;
    private const double SS_DIST_ANCHOR_TO_EDGE_Y_BOT = 225;

    /// <summary>
    /// The cursor handlers read these flags. CanAddPoints gates the first point and insertions in
    /// OnCursorDown, CanDeletePoints gates removal in OnCursorUp, and RequireConvex gates the
    /// revert in OnCursorMove.
    /// </summary>
    public class PolygonAreaConfig
    {
        public bool CanAddPoints = true;
        public bool CanDeletePoints = true;
        public bool RequireConvex = true;
    }

    /// <summary>
    /// Selected node minus cursor at press time, added to later cursor positions so the node keeps
    /// its grip offset instead of jumping under the cursor. Each press resets it to zero.
    /// </summary>
    private OpenCVForUnity.Point dragOffset;
    private EditMode state;
    protected bool isAddingToBack;
    /// <summary>
    /// Last cursor position that counted as a real move. It is null until the first press or move.
    /// </summary>
    protected Point lastMovePoint;
    protected bool isUserModified;
    protected PolygonAreaConfig config = new PolygonAreaConfig();
    private PolyLine polygonOutline;

    private double width;
    private double height;
    /// <summary>
    /// Built lazily from width and height on first read and then cached. Reset does not rebuild it.
    /// </summary>
    private Point[] edgePts;
    
    /// <summary>
    /// RGBA button images built only by the texture constructor. Other constructors leave them
    /// null, and DrawApplyCancelControls checks for null before drawing.
    /// </summary>
    private Mat applyPolyMat;
    private Mat cancelPolyMat;

    private int lineThickness = DEFAULT_LINE_THICKNESS;
    protected bool isBottomFloor = true;

    public PolygonAreaConfig Config
    {
        get { return config; }
        set { config = value; }
    }

    public PolyLine PolygonOutline { get { return polygonOutline; } }

    /// <summary>
    /// Releases the native memory behind the two button Mats when the object is finalized.
    /// </summary>
    ~PolygonArea()
    {
        if (applyPolyMat != null)
        {
            applyPolyMat.Dispose();
            applyPolyMat = null;
        }
        if (cancelPolyMat != null)
        {
            cancelPolyMat.Dispose();
            cancelPolyMat = null;
        }

    }

    public bool IsUserModified { get { return isUserModified; } set { isUserModified = value; } }

    public bool BottomIsFloor = true;

    public bool IsBottomPolyFloor { get { return isBottomFloor; } set { isBottomFloor = value; } }

    /// <summary>
    /// Setting the mode also clears the outline's selection.
    /// </summary>
    public PolygonArea.EditMode State
    {
        get { return state; }
        set
        {
            state = value;
            polygonOutline.UnSelect();
        }
    }

    protected Point[] EdgePts
    {
        get
        {
            if (edgePts == null)
            {
                edgePts = new Point[]
                {
                                        new Point(0, 0),
                                        new Point(width, 0),
                                        new Point(width, height),
                                        new Point(0,height)
                };
            }
            return edgePts;
        }
    }


    public double Width { get { return width; } }
    public double Height { get { return height; } }

    /// <summary>
    /// Every other constructor chains here, so the outline and drag offset always exist.
    /// </summary>
    public PolygonArea()
    {
        this.dragOffset = new Point(0, 0);
        this.polygonOutline = new PolyLine();
        width = 1;
        height = 1;
        state = EditMode.MovingOrAddingPoints;

    }

    /// <summary>
    /// Each texture is copied into a Mat of its own size. A missing texture falls back to a 30x30
    /// transparent Mat with a circle of radius 15 at its centre, green for apply and red for
    /// cancel.
    /// </summary>
    public PolygonArea(double w, double h, Texture2D applyTexture, Texture2D cancelTexture) : this()
    {
        width = w;
        height = h;

        if (applyTexture != null)
        {
            applyPolyMat = new Mat(applyTexture.height, applyTexture.width, CvType.CV_8UC4);
            Utils.texture2DToMat(applyTexture, applyPolyMat);
        }
        else
        {
            applyPolyMat = Mat.zeros(new Size(30, 30), CvType.CV_8UC4);
            Imgproc.circle(applyPolyMat,          //Matrix obj of the image
                      new OpenCVForUnity.Point(15, 15),    //Center of the circle
                      15,                   //Radius
                      ColorToScalar(new Color(0, 1, 0, 1)));  //Color of the circle
        }

        if (cancelTexture != null)
        {
            cancelPolyMat = new Mat(cancelTexture.height, cancelTexture.width, CvType.CV_8UC4);
            Utils.texture2DToMat(cancelTexture, cancelPolyMat);
        }
        else
        {
            cancelPolyMat = Mat.zeros(new Size(30, 30), CvType.CV_8UC4);
            Imgproc.circle(cancelPolyMat,          //Matrix obj of the image
                      new OpenCVForUnity.Point(15, 15),    //Center of the circle
                      15,                   //Radius
                      ColorToScalar(new Color(1, 0, 0, 1)));  //Color of the circle
        }
    }

    public PolygonArea(double w, double h)
        : this()
    {
        width = w;
        height = h;
    }

    public PolygonArea(double w, double h, int lineThickness) : this()
    {
        width = w;
        height = h;
        this.lineThickness = lineThickness;
    }

    public PolygonArea(double w, double h, OpenCVForUnity.Point point)
        : this()
    {
        width = w;
        height = h;
        // Starts the outline with this single point.
        this.polygonOutline.AddToBack(point);
    }

    public PolygonArea(PolyLine p, double w, double h)
        : this(w, h)
    {
        this.polygonOutline.Points = p.Points;
    }

    public PolygonArea(PolygonArea source) : this(source.Width, source.Height)
    {
        // Builds a new PolyLine from the source's CopyPoints and keeps its user-modified flag.
        // Config and line thickness start at their defaults.
        this.polygonOutline = new PolyLine(source.PolygonOutline.CopyPoints());
        this.IsUserModified = source.IsUserModified;
    }

    /// <summary>
    /// Keeps config, line thickness and button Mats. A null line empties the outline. The mode is
    /// set on the field directly, so the selection is left as it was.
    /// </summary>
    public void Reset(double width, double height, PolyLine line = null)
    {
        this.width = width;
        this.height = height;
        this.state = EditMode.MovingOrAddingPoints;
        if (line != null)
        {
            this.polygonOutline.Points = line.Points;

        }
        else
        {
            this.polygonOutline.Points.Clear();
        }
    }

    Scalar ColorToScalar(Color c)
    {
        // Maps 0..1 channels to 0..255; for example, (1, 0, 0, .75) becomes (255, 0, 0, 191.25).
        return new Scalar(c.r * 255, c.g * 255, c.b * 255, c.a * 255);
    }

    /// <summary>
    /// Optionally fills the polygon, then draws its edges, then draws every node as a filled circle
    /// with an outlined ring.
    /// </summary>
    public void Draw(Mat imgMat, bool skipButtons = false, bool fillPolygon = false)
    {
        Scalar outlineLineColor = new Scalar(80, 227, 194, 255);
        Scalar nodeFillColor = new Scalar(80, 227, 194, 255);
        Scalar nodeFillColorUnselected = new Scalar(255, 255, 255, 128);
        Scalar nodeFillColorSelectedWhileToClose = ColorToScalar(new Color(1, 0, 0, .75f));

        //Draw the polygon's outline
        List<Point> polyLine = this.GetOutline();
 
        int selectedIndex = PolygonOutline.SelectedIndex;
        //Color in the area
        if (fillPolygon)
        {
            MatOfPoint mop = new MatOfPoint(polyLine.ToArray());
            List<MatOfPoint> mopl = new List<MatOfPoint>();
            mopl.Add(mop);
            Scalar white = new Scalar(255, 255, 255, 128);
            Imgproc.fillPoly(imgMat, mopl, white);
        }

        // Two points give one segment. The closing edge from the last point back to the first is
        // drawn only once there are at least three points.
        for (int i = 0; i < polyLine.Count; i++)
        {
            if (i < polyLine.Count - 1)
            {
                Imgproc.line(imgMat, polyLine[i], polyLine[i + 1], outlineLineColor, lineThickness, Core.LINE_AA, 0);
            }
            if (i == (polyLine.Count - 1) && polyLine.Count >= 3)
            {
                Imgproc.line(imgMat, polyLine[0], polyLine[i], outlineLineColor, lineThickness, Core.LINE_AA, 0);
            }
        }

        // Starts one past the selection so the selected node is drawn last and sits on top. For
        // example, with 5 points and index 2 selected, the order is 3, 4, 0, 1, 2.
        int startIndex = selectedIndex >= 0 ? (this.polygonOutline.SelectedIndex + 1) % polyLine.Count : 0;
        for (int i = 0; i < polyLine.Count; i++)
        {
            int index = (i + startIndex) % polyLine.Count;
            bool tooCloseToClose = false;
            // Only the selected node can turn red, and only under the same rule OnCursorUp uses to
            // delete it.
            if (index == selectedIndex)
            {
                tooCloseToClose = this.polygonOutline.DistanceFromSelectedToNearestNeighbor() < DIST_TO_NEAREST_TO_DELETE && polygonOutline.Points.Count > 3;
            }

            Scalar fillColor = tooCloseToClose ? nodeFillColorSelectedWhileToClose : nodeFillColorUnselected;
            // A thickness of -1 fills the circle. The next call draws the ring over it.
            Imgproc.circle(imgMat, polyLine[index], NODE_RADIUS, fillColor, -1);
            Imgproc.circle(imgMat, polyLine[index], NODE_RADIUS, nodeFillColor, lineThickness, Core.LINE_AA, 0);
        }
    }


    public Point GetPolyControlsPoint(Mat imgMat)
    {
        return GetAnchorForApplyCancelButtons(imgMat);
    }

    /// <summary>
    /// Centres the apply and cancel images on their computed points, clamping each top-left corner
    /// at zero. The Mat built from imgMat and a Rect is a view on imgMat's pixels, so copyTo paints
    /// the button straight into the image.
    /// </summary>
    private void DrawApplyCancelControls(Mat imgMat)
    {
        Point applyCenterPt = GetApplyPolyCenterPoint(imgMat);
        Point cancelCenterPt = GetCancelPolyCenterPoint(imgMat);

        if (applyPolyMat != null)
        {
            int row = applyPolyMat.rows() / 2;
            int col = applyPolyMat.cols() / 2;

            // For example, a 30x30 image centred at (120, 200) gets its top-left corner at (105,
            // 185).
            int applyMatXMin = (int)(applyCenterPt.x - col);
            int applyMatYMin = (int)(applyCenterPt.y - row);

            if (applyMatXMin < 0)
            {
                applyMatXMin = 0;
            }

            if (applyMatYMin < 0)
            {
                applyMatYMin = 0;
            }

            OpenCVForUnity.Rect applyRect = new OpenCVForUnity.Rect(applyMatXMin, applyMatYMin, applyPolyMat.cols(), applyPolyMat.rows());
            Mat destPlace = new Mat(imgMat, applyRect);
            applyPolyMat.copyTo(destPlace);
        }

        if (cancelPolyMat != null)
        {
            int row = cancelPolyMat.rows() / 2;
            int col = cancelPolyMat.cols() / 2;
            int cancelMaskXMin = (int)(cancelCenterPt.x - col);
            int cancelMaskYMin = (int)(cancelCenterPt.y - row);

            if (cancelMaskXMin < 0)
            {
                cancelMaskXMin = 0;
            }

            if (cancelMaskYMin < 0)
            {
                cancelMaskYMin = 0;
            }

            OpenCVForUnity.Rect cancelRect = new OpenCVForUnity.Rect(cancelMaskXMin, cancelMaskYMin, cancelPolyMat.cols(), cancelPolyMat.rows());
            Mat destPlace = new Mat(imgMat, cancelRect);
            cancelPolyMat.copyTo(destPlace);
        }
    }

    /// <summary>
    /// Apply sits 20 px left of the anchor and cancel 20 px right. With fewer than three points
    /// both return (0, 0).
    /// </summary>
    private Point GetApplyPolyCenterPoint(Mat withinMat)
    {
        if (polygonOutline.Points.Count >= 3)
        {
            Point ptRef = GetAnchorForApplyCancelButtons(withinMat);
            ptRef.x -= 20;
            return ptRef;
        }

        return new Point(0, 0);
    }

    private Point GetCancelPolyCenterPoint(Mat withinMat)
    {
        if (polygonOutline.Points.Count >= 3)
        {
            Point ptRef = GetAnchorForApplyCancelButtons(withinMat);
            ptRef.x += 20;
            return ptRef;
        }
        return new Point(0, 0);
    }

    /// <summary>
    /// Clamps the outline's centroid so x stays within [100, cols - 100] and y stays between the
    /// top margin and rows minus the bottom margin. For example, on a 640x480 image on a non-wide
    /// screen, a centroid at (50, 420) becomes (100, 355).
    /// </summary>
    private Point GetAnchorForApplyCancelButtons(Mat withinMat)
    {
        Point ptCentroid = PolygonOutline.GetCentroid();
        Point ptMaxBound = new Point(withinMat.cols(), withinMat.rows());

        if (ptCentroid.x < MIN_DIST_ANCHOR_TO_EDGE_X)
        {
            ptCentroid.x = MIN_DIST_ANCHOR_TO_EDGE_X;
        }
        else if (ptCentroid.x > (ptMaxBound.x - MIN_DIST_ANCHOR_TO_EDGE_X))
        {
            ptCentroid.x = ptMaxBound.x - MIN_DIST_ANCHOR_TO_EDGE_X;
        }

        double distAnchorEdgeYMinTop = UIUtils.IsWideScreen() ? SS_DIST_ANCHOR_TO_EDGE_Y_TOP : LS_DIST_ANCHOR_TO_EDGE_Y_TOP;
        double distAnchorEdgeYMinBot = UIUtils.IsWideScreen() ? SS_DIST_ANCHOR_TO_EDGE_Y_BOT : LS_DIST_ANCHOR_TO_EDGE_Y_BOT;

        if (ptCentroid.y < distAnchorEdgeYMinTop)
        {
            ptCentroid.y = distAnchorEdgeYMinTop;

        }
        else if (ptCentroid.y > ((ptMaxBound.y - distAnchorEdgeYMinBot)))
        {
            ptCentroid.y = ptMaxBound.y - distAnchorEdgeYMinBot;
        }

        return ptCentroid;
    }

    /// <summary>
    /// Returns true when it starts the polygon, selects a node or inserts a point. It returns false
    /// when it appends to the back or does nothing.
    /// </summary>
    public bool OnCursorDown(Point pt)
    {
        dragOffset.x = dragOffset.y = 0;

        // Clamps the point into [2, size - 2]; for example, with width 640, x = 700 becomes 638.
        if (pt.y < 2)
        {
            pt.y = 2;
        }
        else if (pt.y > height - 2)
        {
            pt.y = height - 2;
        }

        if (pt.x < 2)
        {
            pt.x = 2;
        }
        else if (pt.x > width - 2)
        {
            pt.x = width - 2;
        }

        // The first point is placed only on an empty outline and only when adding is allowed.
        if (this.polygonOutline.Points.Count == 0 && Config.CanAddPoints)
        {
            this.polygonOutline.AddToFront(pt);
            return true;
        }
        else if (this.polygonOutline.SetSelected(pt, DIST_TO_SELECT))
        {
            lastMovePoint = new Point(pt.x, pt.y);
            IsUserModified = true;
            // For example, a node at (100, 100) pressed at (105, 98) gives an offset of (-5, 2),
            // so moving the cursor to (205, 98) puts the node at (200, 100).
            dragOffset = this.polygonOutline.SelectedPoint.minus(pt);
            return true;
        }
        else
        {
            if (Config.CanAddPoints)
            {
                if (polygonOutline.AddPoint(pt, DIST_TO_ADD_NEW_POINT, true))
                {
                    IsUserModified = true;
                    return true;
                }
                else
                {
                    // The new last point is selected so a following move drags it.
                    this.polygonOutline.AddToBack(pt);
                    this.polygonOutline.Select(polygonOutline.Points.Count - 1);
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Clamps the cursor the same way OnCursorDown does, then moves the selected node to cursor
    /// plus offset. If convexity is required and the move breaks it, the node goes back to where it
    /// was. It still returns true and marks the polygon modified after such a revert.
    /// </summary>
    public bool OnCursorMove(Point pt)
    {
        if (pt.y < 2)
        {
            pt.y = 2;
        }
        else if (pt.y > height - 2)
        {
            pt.y = height - 2;
        }

        if (pt.x < 2)
        {
            pt.x = 2;
        }
        else if (pt.x > width - 2)
        {
            pt.x = width - 2;
        }

        if (lastMovePoint == null)
        {
            lastMovePoint = new Point(pt.x, pt.y);
        }

        // If the touch has only moved a "negligible distance from the last known
        // point, then we're going to pretend nothing happened, which should be
        // good enough to eliminate desired jitter.
        if (lastMovePoint.minus(pt).magnitude() < DIST_TO_COUNT_POINT_MOVE)
        {
            return false;
        }

        lastMovePoint = new Point(pt.x, pt.y);

        Point position = pt.plus(this.dragOffset);

        if (this.polygonOutline.SelectedPoint != null)
        {
            // Saved as a separate Point so the revert has the pre-move coordinates.
            Point oldSelectedPt = new Point(this.polygonOutline.SelectedPoint.x, this.polygonOutline.SelectedPoint.y);
            if (this.polygonOutline.MoveSelected(position))
            {
                if (Config.RequireConvex && !IsOutlineConvex())
                {
                    this.polygonOutline.MoveSelected(oldSelectedPt);
                }

                IsUserModified = true;
                return true;;
            }
        }
      
        return false;
    }

    protected bool IsOutlineConvex()
    {
        return CVUtils.IsConvex(polygonOutline.Points);
    }

    /// <summary>
    /// Removes the selected node when deletion is allowed, it lies within 15 px of a neighbour and
    /// more than three points remain, so a release never leaves fewer than three. It then deselects
    /// and reports true, or false when nothing was selected.
    /// </summary>
    public bool OnCursorUp(Point pt)
    {
        //And deselect all points
        if (this.polygonOutline.HasSelected())
        {
            if (Config.CanDeletePoints && this.polygonOutline.DistanceFromSelectedToNearestNeighbor() < DIST_TO_NEAREST_TO_DELETE && polygonOutline.Points.Count > 3)
            {
                polygonOutline.RemoveSelected();
            }

            this.polygonOutline.UnSelect();
            IsUserModified = true;
                return true;
        }

        return false;
    }

    public List<Point> GetOutline()
    {
        return polygonOutline.Points;
    }

    //Ray-casting algorithm
    public bool IsPointInPolygon(Point testPoint)
    {
        // Toggles the result for each edge (j, i) that straddles the test y and whose crossing x
        // lies left of the test point. The half-open < and >= tests count a vertex on the ray once
        // and keep horizontal edges out, so the division never sees a zero denominator. For the
        // square (0,0),(10,0),(10,10),(0,10) and the test point (5,5), only the left edge toggles,
        // so the result is true. An empty outline returns false.
        bool result = false;
        int j = polygonOutline.Points.Count - 1;
        for (int i = 0; i < polygonOutline.Points.Count; i++)
        {
            if ((polygonOutline.Points[i].y < testPoint.y && polygonOutline.Points[j].y >= testPoint.y)
              || (polygonOutline.Points[j].y < testPoint.y && polygonOutline.Points[i].y >= testPoint.y))
            {
                if (polygonOutline.Points[i].x + (testPoint.y - polygonOutline.Points[i].y)
                    / (polygonOutline.Points[j].y - polygonOutline.Points[i].y) * (polygonOutline.Points[j].x - polygonOutline.Points[i].x)
                      < testPoint.x)
                {
                    result = !result;
                }
            }

            j = i;
        }

        return result;
    }
}
