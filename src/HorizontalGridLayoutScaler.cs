/*
 * Sizes grid cells once, at start, so all children fit side by side across this RectTransform's
 * width.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Grid layout RectTransform would otherwise shift out of view if RectTransform width exceeds parent;
/// </summary>
[RequireComponent(typeof(GridLayoutGroup))]
public class HorizontalGridLayoutScaler : MonoBehaviour
{
	float originalSpacingX;
	GridLayoutGroup myGroup;
	GridLayoutGroup MyGroup
	{
		get
		{
			if (myGroup == null)
			{
				myGroup = gameObject.GetComponent<GridLayoutGroup>();
				originalSpacingX = myGroup.spacing.x;
			}
			return myGroup;
		}
	}

	void Start ()
	{
		CanvasScaler canvasScaler = gameObject.GetComponentInParent<CanvasScaler>();
		float spacingX = MyGroup.spacing.x;
		if (canvasScaler != null)
		{
			float referenceWidth = canvasScaler.referenceResolution.x;
			float currentWidth = Screen.width;

			// Spacing is scaled by screen width over the CanvasScaler reference width. A screen of
			// 1536 with a reference of 768 doubles a spacing of 10 to 20.
			float ratio = currentWidth / referenceWidth;
			spacingX *= ratio;
		}

		RectTransform t = (RectTransform)transform;
		// Width 1000, 4 children and spacing 20 give (1000 - 60) / 4 = 235.
		float columnWidth = (t.rect.width - spacingX * (t.childCount - 1)) / t.childCount;

		MyGroup.cellSize = new Vector2 (columnWidth, MyGroup.cellSize.y);

	}
}
