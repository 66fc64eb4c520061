using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// camera utils
/// </summary>
public class CameraUtils : MonoBehaviour {

	/// <summary>
	/// Aligns the specified camera to match the bounds of the image.
	/// </summary>
	/// <param name="uiCamera">The UI Camera in screen space.</param>
	/// <param name="image">The image we want to align to.</param>
	/// <param name="cameraToAlign">The camera to be aligned.</param>
	public static void AlignCameraToImage(Camera uiCamera, Graphic image, Camera cameraToAlign)
	{
		AlignCameraToImage(uiCamera, image.rectTransform, cameraToAlign);
	}

	/// <summary>
	/// Aligns the specified camera to match the bounds of the rect transform.
	/// </summary>
	/// <param name="uiCamera">The UI Camera in screen space.</param>
	/// <param name="rect">The rectangle transform we want to align to.</param>
	/// <param name="cameraToAlign">The camera to be aligned.</param>
	public static void AlignCameraToImage(Camera uiCamera, RectTransform rect, Camera cameraToAlign)
	{
		if (uiCamera != null)
		{
			Vector3[] corners = new Vector3[4];
			// GetWorldCorners fills the array clockwise from bottom-left, so index 0 is
			// bottom-left and index 2 is top-right.
			rect.GetWorldCorners(corners);

			Vector3 BottomLeft = uiCamera.WorldToScreenPoint(corners[0]);
			Vector3 TopRight = uiCamera.WorldToScreenPoint(corners[2]);

			float pixelWidth = TopRight.x - BottomLeft.x;
			float pixelHeight = TopRight.y - BottomLeft.y;
			// Screen-pixel rect: corners at (100,50) and (400,250) give x 100, y 50, width 300,
			// height 200. A null uiCamera leaves cameraToAlign untouched.
			cameraToAlign.pixelRect = new Rect(BottomLeft.x, BottomLeft.y, pixelWidth, pixelHeight);
		}
	}

}
