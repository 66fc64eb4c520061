/*
 * Turns the base polygon editor into a drawing tool that reports through static delegates: started
 * when the first point appears, closed with points rescaled to the reference texture, and
 * canceled. It hooks its handlers onto the editor's change, done and cancel events in OnEnable and
 * removes them in OnDisable. It keeps the magnifier focused on the cursor while points change and
 * hides it on release.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using OpenCVForUnity;

public class PolygonTool : PolyEditorUI
{
    public delegate void PolygonStarted(); // public delegate declaration
    public static PolygonStarted OnPolygonStarted;

    public delegate void PolygonClosed(List<Point> polyPoints, bool polygonFilled); // public delegate declaration
    public static PolygonClosed OnPolygonClosed;

    public delegate void PolygonCanceled(); // public delegate declaration
    public static PolygonCanceled OnPolygonCanceled;

    public MagnifyingGlass Magnifier;
    public PolyEditorUI MagnifiedPoly;

    public bool FillPolygon = false;
    public RawImage ReferenceImage;

    protected override void OnEnable()
    {
        base.OnEnable();
        OnPolyChanged += HandlePolyChanged;
        OnPolyDone += HandlePolyApplied;
        OnPolyCancel += HandlePolyCanceled;

        RemoteEditor = MagnifiedPoly;
        ReInit();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        OnPolyChanged -= HandlePolyChanged;
        OnPolyDone -= HandlePolyApplied;
        OnPolyCancel -= HandlePolyCanceled;
        Magnifier.Deinitialize();
    }

    public override void ForceReInit(List<Vector2> startingUIPoly = null)
    {
        ReInit();
    }

    protected override void ReInit()
    {
        Magnifier.Initialize(ProjectEditor.Instance.RoomImage, null);
        Magnifier.Hide();
        base.ReInit();
    }

    private void HandlePolyChanged()
    {
        // Fires only when the count is exactly one, right after the first point is placed.
        if (PolyLine.PolyPoints.Count == 1 && OnPolygonStarted != null)
        {
            OnPolygonStarted();
        }

        Magnifier.Focus(lastCursorPointNormalized, 0.2f);
    }

    /// <summary>
    /// Rescales the editor's points from the rect's size to the texture's pixel size; for example,
    /// with a 400x300 rect and a 1600x1200 texture, (100, 150) becomes (400, 600). It returns an
    /// empty list when there is no texture.
    /// </summary>
    protected List<Point> UseablePoly
    {
        get
        {
            List<Point> poly = new List<Point>();

            if (ReferenceImage.texture == null)
            {
                return poly;
            }

            float w = (float)(this.rectTransform.rect.width);
            float h = (float)(this.rectTransform.rect.height);

            // Scale from the requested image size to the real image size...
            float textureW = (float)(ReferenceImage.texture.width);
            float textureH = (float)(ReferenceImage.texture.height);

            foreach (Point p in LatestPoly)
            {
                Point newPoint = new Point((p.x / w) * textureW, (p.y / h) * textureH);
                poly.Add(newPoint);
            }

            return poly;
        }
    }

    public void HandlePolyApplied()
    {
        if (OnPolygonClosed != null)
        {
            OnPolygonClosed(UseablePoly, FillPolygon);
        }

        // The points are reported before ReInit, so listeners get the finished polygon while the
        // editor starts fresh.
        ReInit();
    }

    public void HandlePolyCanceled()
    {
        if (OnPolygonCanceled != null)
        {
            OnPolygonCanceled();
        }
    }

    public override void OnPointerUp(Vector2 position)
    {
        base.OnPointerUp(position);
        Magnifier.Hide();
    }
}
