/*
 * Lets the user drag the four corners of a convex quadrilateral over a RawImage, drawing it with
 * OpenCV into a texture that follows the screen's aspect ratio. A pointer-down on the image turns
 * listening on. Update then passes the first touch's begin, move and end phases to the polygon
 * area in texture pixel coordinates, redrawing after each. Moves can be snapped by a
 * QuadPointConstraint: corners 0 and 1 against a ceiling plane, the rest against a floor plane.
 * The texture, matrix and polygon are built lazily on first use and dropped by Release, which
 * OnDisable calls.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using OpenCVForUnity;
using UnityEngine.Rendering;

[UnityEngine.RequireComponent(typeof(RawImage))]
public class QuadEditorUI : TouchableImageOverlay, IPointerDownHandler
{
    public delegate void QuadCompletedDelegate();
    public delegate void QuadChangedDelegate();

    public RawImage Surface;
    public int LineThickness = 3;
    /// <summary>
    /// Shown only when the polygon is redrawn outside a drag and has at least three outline points;
    /// DrawPolygons then moves it to the polygon's control point.
    /// </summary>
    public UnityEngine.GameObject PolyCloseControls;
    public QuadCompletedDelegate OnQuadComplete;
    public QuadChangedDelegate OnQuadChanged;
    public bool FillPolygon = false;

    /// <summary>
    /// Corners as fractions of the texture size, read when the polygon is built; at least four
    /// entries are needed. For example (0.5, 0.25) on a 1024x576 texture becomes pixel (512, 144).
    /// </summary>
    public OpenCVForUnity.Point[] StartingQuad;

    protected OpenCVForUnity.Point debugPoint = new OpenCVForUnity.Point(-1.0,-1.0);

    protected QuadPointConstraint constrainer = null;

    public UnityEngine.Vector2 ImageDims
    {
        get 
        {
            return new UnityEngine.Vector2(Texture.width, Texture.height);
        }
    }

    /// <summary>
    /// A null camera clears any constraint. Margins are fractions of the image size, so
    /// marginPercent (0.1, 0.05) on a 1024x576 image gives margins of (102.4, 28.8) pixels.
    /// </summary>
    public void SetPointConstraint(UnityEngine.Camera camera, float floorOffset, float ceilingOffset, UnityEngine.Vector2 marginPercent)
    {
        constrainer = null;
        if (camera != null)
        {
            UnityEngine.Vector2 margins = new UnityEngine.Vector2(ImageDims.x * marginPercent.x, ImageDims.y * marginPercent.y);
            constrainer = new QuadPointConstraint(camera, floorOffset, ceilingOffset, ImageDims, margins);
        }
    }

    /// <summary>
    /// Live outline points in texture pixels; reading this builds the polygon from StartingQuad
    /// when none exists.
    /// </summary>
    public List<OpenCVForUnity.Point> Quad
    {
        get { return PolyArea.PolygonOutline.Points; }
    }

    public OpenCVForUnity.Point DebugPoint
    {
        get { return debugPoint; }
        set { debugPoint = value; }
    }

    #region Touch Editor Methods

    private Mat imgMat;
    /// <summary>
    /// Same size as the texture with four 8-bit channels, cleared to white with zero alpha so only
    /// the drawn polygon is visible.
    /// </summary>
    private Mat ImgMat {
        get
        {
            if (imgMat == null)
            {
                imgMat = Mat.zeros(Texture.height, Texture.width, CvType.CV_8UC4);
                imgMat.setTo(new Scalar(255,255,255,0));
            }
            return imgMat;
        }
    }

    private PolygonArea polyArea;
    /// <summary>
    /// Built on demand from StartingQuad with a fixed point set: adding and deleting points are off
    /// and the shape must stay convex. After Release or CancelPolygon the next read starts again
    /// from StartingQuad.
    /// </summary>
    private PolygonArea PolyArea
    {
        get
        {
            if (polyArea == null)
            {
                List<OpenCVForUnity.Point> points = new List<OpenCVForUnity.Point>() { 
                        new OpenCVForUnity.Point(StartingQuad[0].x * Texture.width, StartingQuad[0].y * Texture.height), 
                        new OpenCVForUnity.Point(StartingQuad[1].x * Texture.width, StartingQuad[1].y * Texture.height), 
                        new OpenCVForUnity.Point(StartingQuad[2].x * Texture.width, StartingQuad[2].y * Texture.height), 
                        new OpenCVForUnity.Point(StartingQuad[3].x * Texture.width, StartingQuad[3].y * Texture.height)
                };

                PolyLine poly = new PolyLine(points);
                polyArea = new PolygonArea(poly, Texture.width, Texture.height);
                
                PolygonArea.PolygonAreaConfig config = new PolygonArea.PolygonAreaConfig();
                config.CanAddPoints = false;
                config.CanDeletePoints = false;
                config.RequireConvex = true;
                polyArea.Config = config;
            }
            return polyArea;
        }
    }

    private bool isListening = false;
    public bool IsListening
    {
        get { return isListening; }
        set { isListening = value; }
    }

    /// <summary>
    /// Releasing here makes the next enable rebuild texture, matrix and polygon from scratch.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        Release();
    }

    private UnityEngine.Texture2D texture;
    private UnityEngine.Texture2D Texture
    {
        get 
        { 
            if (texture == null)
            {
                int width = 1024;
                // Width is fixed at 1024 and height follows the screen's aspect ratio, truncated:
                // a 1920x1080 landscape screen gives 576, a 1080x1920 portrait screen gives 1820.
                int height = (int)(((float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width) * width);
                texture = new UnityEngine.Texture2D(width, height, UnityEngine.TextureFormat.RGBA32, false);
            }
            return texture; 
        }
    }

    private void Update()
    {
        // Touches are processed only between a pointer-down on this image and a release inside the
        // editor.
        if (!IsListening)
            return;
        
        DoTouchDetection();
    }

    public void Release()
    {
        polyArea = null;

        if (imgMat != null)
        {
            imgMat.Dispose();
            imgMat = null;
        }
        
        if (texture != null)
        {
            UnityEngine.Object.Destroy(texture);
            texture = null;
        }
    }

    /// <summary>
    /// Only the first touch is read; stationary and cancelled phases do nothing.
    /// </summary>
    private void DoTouchDetection()
    {
        if (UnityEngine.Input.touchCount < 1)
            return;

        UnityEngine.Vector2 touchPos = UnityEngine.Input.GetTouch(0).position;
        if (UnityEngine.Input.GetTouch(0).phase == UnityEngine.TouchPhase.Began)
        {
            HandleCursorDown(touchPos);
        }
        else if (UnityEngine.Input.GetTouch(0).phase == UnityEngine.TouchPhase.Ended)
        {
            HandleCursorUp(UnityEngine.Input.GetTouch(0).position);
        }
        else if (UnityEngine.Input.GetTouch(0).phase == UnityEngine.TouchPhase.Moved)
        {
            HandleCursorMove(touchPos);
        } 
    }

    private void DoMouseDetection()
    {
        if (UnityEngine.Input.GetMouseButtonDown(0))
        {
            UnityEngine.Vector2 mousePos = new UnityEngine.Vector2(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y);
            HandleCursorDown(mousePos);
        }
        else if (UnityEngine.Input.GetMouseButtonUp(0))
        {
            UnityEngine.Vector2 mousePos = new UnityEngine.Vector2(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y);
            HandleCursorUp(mousePos);
        }
        else if (UnityEngine.Input.GetMouseButton (0)) 
        {
            UnityEngine.Vector2 mousePos = new UnityEngine.Vector2(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y);
            HandleCursorMove(mousePos);
        }
    }

    /// <summary>
    /// The position from GetPositionInEditor is scaled by the matrix size, so it is a fraction of
    /// the image; when the call reports false the press is ignored. The redraw hides the close
    /// controls while dragging.
    /// </summary>
    private void HandleCursorDown(UnityEngine.Vector2 point)
    {
        UnityEngine.Vector2 posInEditor;
        
        if (GetPositionInEditor(point, out posInEditor))
        {
            OpenCVForUnity.Point imgPoint = new OpenCVForUnity.Point(posInEditor.x * ImgMat.width(), posInEditor.y * ImgMat.height());
            PolyArea.OnCursorDown(imgPoint);
            DrawPolygons(true);
        }
    }
    
    private void HandleCursorMove(UnityEngine.Vector2 point)
    {
        UnityEngine.Vector2 posInEditor;
        
        if (GetPositionInEditor(point, out posInEditor))
        {
            OpenCVForUnity.Point imgPoint = new OpenCVForUnity.Point(posInEditor.x * ImgMat.width(), posInEditor.y * ImgMat.height());         

            OpenCVForUnity.Point constrainedPoint = ConstrainPoint(imgPoint);
            
            // A null point leaves the corner where it was and skips the redraw.
            if (constrainedPoint == null)
            {
                return;
            }

            PolyArea.OnCursorMove(constrainedPoint);
            DrawPolygons(true);
        }
    }

    /// <summary>
    /// Picks the plane by the corner being dragged: indices 0 and 1 go to the ceiling, every other
    /// index goes to the floor. Without a constrainer the point passes through unchanged.
    /// </summary>
    private OpenCVForUnity.Point ConstrainPoint(OpenCVForUnity.Point pt)
    {
        if (constrainer == null)
            return pt;
        
        var selectedIndex = PolyArea.PolygonOutline.SelectedIndex;

        if (selectedIndex == 0 || selectedIndex == 1)
        {
            return constrainer.ConstrainPointToCeiling(pt);
        }

        return constrainer.ConstrainPointToFloor(pt);
    }
    
    /// <summary>
    /// OnQuadChanged fires only when the polygon area reports a change. Listening stops only when
    /// the release lands inside the editor; a release outside leaves it on.
    /// </summary>
    private void HandleCursorUp(UnityEngine.Vector2 point)
    {
        UnityEngine.Vector2 posInEditor;
        
        if (GetPositionInEditor(point, out posInEditor))
        {
            OpenCVForUnity.Point imgPoint = new OpenCVForUnity.Point(posInEditor.x * ImgMat.width(), posInEditor.y * ImgMat.height());
            bool changed = PolyArea.OnCursorUp(imgPoint);
            if (changed && OnQuadChanged != null)
            {
                OnQuadChanged();
            }
            DrawPolygons(false);
            
            IsListening = false;
        }
    }

    /// <summary>
    /// OnQuadComplete runs before the reset, so handlers can still read Quad. The field is tested
    /// instead of the property so that no polygon is created just to be reset.
    /// </summary>
    public void ApplyPolygon()
    {
        if (OnQuadComplete != null)
        {
            OnQuadComplete();
        }
        if (polyArea != null)
        {
            PolyArea.Reset(Texture.width, Texture.height);
            DrawPolygons(false);
        }
    }

    public void CancelPolygon()
    {
        // Dropping the polygon makes the following redraw rebuild it from StartingQuad.
        polyArea = null;
        DrawPolygons(false);
    }
    
    /// <summary>
    /// Clears the matrix, draws the polygon, then copies the pixels into the texture. Nothing
    /// happens while the object is inactive.
    /// </summary>
    private void DrawPolygons(bool skipButtons = false)
    {
        if (!gameObject.activeSelf)
            return;

        ImgMat.setTo(new Scalar(255,255,255,0));

        PolyArea.Draw(ImgMat, skipButtons, FillPolygon);

        OpenCVForUnity.Utils.matToTexture2D(ImgMat, Texture);

        if (skipButtons || PolyArea.GetOutline().Count < 3)
        {
            PolyCloseControls.SetActive(false);
        }
        else if (PolyArea.GetOutline().Count >= 3)
        {
            PolyCloseControls.SetActive(true);
            OpenCVForUnity.Point pt = PolyArea.GetPolyControlsPoint(ImgMat);
            UnityEngine.RectTransform rt = (UnityEngine.RectTransform)gameObject.transform;
            UnityEngine.Vector2 rtSize = new UnityEngine.Vector2(rt.rect.width, rt.rect.height);
            // Turns the control point into an offset from the rect's centre, with y flipped
            // because image rows grow downward while UI y grows upward. For example, (768, 144) on
            // 1024x576 gives fractions (0.75, 0.25), then (0.25, 0.25), and on an 800x450 rect an
            // anchored position of (200, 112.5).
            UnityEngine.Vector2 pos = new UnityEngine.Vector2((float)(pt.x / ImgMat.cols()), (float)(pt.y / ImgMat.rows()));
            pos.x = -(0.5f - pos.x);
            pos.y = 0.5f - pos.y;
            UnityEngine.RectTransform btn = ((UnityEngine.RectTransform)PolyCloseControls.transform);
            btn.anchoredPosition = new UnityEngine.Vector2(pos.x * rtSize.x, pos.y * rtSize.y);
        }
    }
    #endregion

    #region IPointerDownHandler implementation

    /// <summary>
    /// Only arms listening; the touch itself is handled from Update.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        IsListening = true;
    }

    #endregion
}
