/*
 * Lets the user outline a quadrilateral over a room image and converts it from editor UI units
 * into texture pixels. While the polygon changes, a scaled copy is classified by QuadCategorizer
 * and the result is shown in FeedbackText; when it is done, the scaled quad is kept and passed to
 * OnQuadCompleted with the image's top-left offset and texture size. PolyEditorUI events are
 * subscribed only while enabled, and the camera created on demand by ConstraintCamera is destroyed
 * on disable. Reset supplies the texture and margins and restores the last completed outline.
 */
using OpenCVForUnity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageQuadEditor : MonoBehaviour {

    public PolyEditorUI QuadEditor;
    public RawImage RoomImage;
    public Text FeedbackText;
    public QuadCompleted OnQuadCompleted;
    public static SequenceHelpAffirmation OnSequenceRoomEditorHelpAffirmation;

    /// <summary>
    /// Receives the quad in texture pixels, the letterbox offset scaled to pixels, and the texture
    /// width and height.
    /// </summary>
    public delegate void QuadCompleted(List<OpenCVForUnity.Point> quad, Vector2 topLeftOffset, Vector2 imageDims);


    protected List<Point> latestQuad;
    protected List<Vector2> lastPointList;

    protected Camera constraintCamera;
    protected RawImageAspectRatioFitter fitter;

    /// <summary>
    /// Fractions of the texture size that HandleQuadChanged turns into pixel margins, e.g. 0.05 of
    /// a 1920-wide image is 96.
    /// </summary>
    protected float edgeMargin = .05f;
    protected float otherMargin = .1f;


    private void OnEnable() {
        QuadEditor.OnPolyDone += HandleQuadComplete;
        QuadEditor.OnPolyChanged += HandleQuadChanged;
        QuadEditor.gameObject.SetActive(true);
        FeedbackText.text = string.Empty;
        // Emptying the stored quad makes Quad fall back to the editor's live polygon until a new
        // one is completed.
        LatestQuad.Clear();
    }

    private void OnDisable() {
        QuadEditor.OnPolyDone -= HandleQuadComplete;
        QuadEditor.OnPolyChanged -= HandleQuadChanged;
        if (constraintCamera != null) {
            Destroy(constraintCamera.gameObject);
            constraintCamera = null;
        }
    }

    protected List<Point> LatestQuad {
        get {
            if(latestQuad == null) {
                latestQuad = new List<Point>();
            }
            return latestQuad;
        }
        set {
            latestQuad = value;
        }
    }

    public void Reset(Texture2D image, float edgeMargin = .05f, float otherMargin = .25f, IO.Swagger.Model.TransformItem camTransform = null, float camFov = 40, float floorOffset = 150, float ceilingOffset = 150) {
        Fitter.texture = image;
        this.edgeMargin = edgeMargin;
        this.otherMargin = otherMargin;
        if (image != null) {
            // Restores the outline saved by the last HandleQuadComplete; before any completion
            // this passes null.
            QuadEditor.ForceReInit(lastPointList);
            if (camTransform != null) {
                Camera cam = ConstraintCamera;
                camTransform.ApplyToTransform(cam.transform);
                cam.fieldOfView = camFov;

                Vector2 imageSize = RoomImage.rectTransform.rect.size;
                Vector2 editorSize = QuadEditor.transform.GetComponent<RectTransform>().rect.size;
            }
        }
    }

    protected Camera ConstraintCamera {
        get {
            if(constraintCamera == null) {
                GameObject backdropCameraObj = new GameObject();
                backdropCameraObj.name = "QuadConstrainer";
                constraintCamera = backdropCameraObj.AddComponent<Camera>();
            }
            return constraintCamera;
        }
    }
    protected RawImageAspectRatioFitter Fitter {
        get {
            if (fitter == null) {
                fitter = RoomImage.gameObject.GetComponent<RawImageAspectRatioFitter>();
            }
            return fitter;
        }
    }

    public List<Point> Quad {
        get {
            // Only a completed four-point quad, already scaled to texture pixels, is returned from
            // here; otherwise the editor's own polygon is returned without scaling.
            if (LatestQuad.Count == 4) {
                return LatestQuad;
            }
            return QuadEditor.LatestPoly;
        }
    }

    public Vector2 ImageDims {
        get {
            if (RoomImage.texture != null) {
                return new Vector2(RoomImage.texture.width, RoomImage.texture.height);
            }
            return Vector2.one;
        }
    }

    protected Vector2 TopLeftInInflatedSpace {
        get {
            return ScaleVector(TopLeftOffsetInQuadSpace);
        }
    }

    public Vector2 TopLeftOffsetInQuadSpace {
        get {
            Vector2 imageSize = RoomImage.rectTransform.rect.size;
            Vector2 editorSize = QuadEditor.transform.GetComponent<RectTransform>().rect.size;
            // Half the size difference between the editor and the displayed image, i.e. the margin
            // on each side: an editor of 1000x600 with an image of 800x600 gives (100,0).
            Vector2 offsetInQuadSpace = new Vector2((editorSize.x - imageSize.x) / 2, (editorSize.y - imageSize.y) / 2);


            Vector2 sizeRatio = new Vector2(1, 1);

            offsetInQuadSpace.x *= sizeRatio.x;
            offsetInQuadSpace.y *= sizeRatio.y;
            return offsetInQuadSpace;
        }
    }

    private Vector2 SizeRatio {
        get {
            Vector2 imageDims = RoomImage.rectTransform.rect.size;
            Vector2 textureDims = new Vector2(RoomImage.texture.width, RoomImage.texture.height);
            // Texture pixels per UI unit: a 1920x1080 texture shown at 960x540 gives (2,2). Needs
            // a texture to be assigned.
            Vector2 ratio = new Vector2(textureDims.x / imageDims.x, textureDims.y / imageDims.y);
            return ratio;
        }
    }

    void HandleQuadChanged() {
        List<Point> quadOut = new List<Point>();
        foreach (Point p in QuadEditor.LatestPoly) {
            quadOut.Add(new Point(p.x, p.y)); // make a copy to scale
        };
        quadOut = ScaleQuad(quadOut);

        // ScaleQuad related stuff
        Vector2 imageDims = new Vector2(RoomImage.texture.width, RoomImage.texture.height);
        Vector2 edgeMargins = new Vector2(edgeMargin * imageDims.x, edgeMargin * imageDims.y);
        Vector2 otherMargins = new Vector2(otherMargin * imageDims.x, otherMargin * imageDims.y);

       // Classifies the scaled quad against the texture bounds, offset to the image's top-left,
       // with the edge and other margins in pixels.
       QuadCategorizer quadCat = new QuadCategorizer(imageDims, TopLeftInInflatedSpace,edgeMargins,otherMargins);
       quadCat.QuadToSeams(quadOut);
       FeedbackText.text = quadCat.QuadSurface.ToString();

       // Notifies any help-sequence listener with 0 on every change.
       if (OnSequenceRoomEditorHelpAffirmation != null) {
            OnSequenceRoomEditorHelpAffirmation(0);
        }
    }

    void HandleQuadComplete() {
        LatestQuad = QuadEditor.LatestPoly;
        // This UI point list, minus its final entry, is what Reset hands back to ForceReInit to
        // restore the outline.
        lastPointList = QuadEditor.PolyLine.UIPointList();
        lastPointList.RemoveAt(lastPointList.Count - 1);
        // ScaleQuad rewrites the points of the list it receives, so the points held here become
        // texture pixels.
        LatestQuad = ScaleQuad(LatestQuad);
        if (OnQuadCompleted != null) {
            OnQuadCompleted.Invoke(LatestQuad, TopLeftInInflatedSpace, new Vector2((float)RoomImage.texture.width, (float)RoomImage.texture.height));
        }
    }

    /// <summary>
    /// Mutates each Point in place and returns the same list.
    /// </summary>
    private List<Point> ScaleQuad(List<Point> quad) {

        foreach (Point p in quad) {
            Point q = ScalePoint(p);
            p.x = q.x;
            p.y = q.y;
        }
        return quad;
    }

    private Point ScalePoint(Point pt) {
        Vector2 sizeRatio = SizeRatio;
        // A scaleRatio of 1 leaves the result equal to the point times SizeRatio: (100,50) with
        // ratio (2,2) becomes (200,100).
        float scaleRatio = 1f;
        return new Point() {
            x = (scaleRatio * sizeRatio.x * pt.x),
            y = (scaleRatio * sizeRatio.y * pt.y)
        };
    }

    private Vector2 ScaleVector(Vector2 inputInQuadSpace) {
        Point p = ScalePoint(new Point((double)inputInQuadSpace.x, (double)inputInQuadSpace.y));
        return new Vector2((float)p.x, (float)p.y);
    }
}
