/*
 * Turns a click on the overlay into pixel coordinates on the reference image's texture and
 * broadcasts the point through its own static delegate, separate from any other tool's.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using OpenCVForUnity;

public class SurfaceClearTool : TouchableImageOverlay, IPointerClickHandler
{

    public delegate void PointSelected(OpenCVForUnity.Point point);
    public static PointSelected OnPointSelected;

    public RawImage ReferenceImage;

	public void OnPointerClick (PointerEventData eventData) {

		Vector2 pointInRect;
		// Clicks outside the rect yield no point.
		if (GetPositionInEditor (eventData.pressPosition, out pointInRect)) {

            OpenCVForUnity.Point newPoint = TranslatePointToMatCoordinates(pointInRect);

            if (OnPointSelected != null)
            {
                OnPointSelected(newPoint);
            }
        }
    }

    /// <summary>
    /// Y is flipped from rect-up to Mat-row-down. Example: rect 200x100, texture 1000x500, point
    /// (50, 25) gives (250, 375).
    /// </summary>
    public OpenCVForUnity.Point TranslatePointToMatCoordinates (Vector2 pointInRect)
    {
        float uiImageWidth = rectTransform.rect.width;
        float uiImageHeight = rectTransform.rect.height;
        float matWidth = ReferenceImage.texture.width;
        float matHeight = ReferenceImage.texture.height;

        return new OpenCVForUnity.Point (
            (pointInRect.x/uiImageWidth) * matWidth, 
            (((rectTransform.rect.height - pointInRect.y)/uiImageHeight) * matHeight)
        );
    }
}
