using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

using UnityEngine.UI;

[ExecuteInEditMode]
public class ResizableHelpDialog : MonoBehaviour {

	public RectTransform HelpTargetRectTransform;

	public RectTransform[] HelpArrows;

	public bool reverseUpDownArrows = false;	// sometimes you just don't care where the target is

	public bool HideArrows = false;

	public VerticalLayoutGroup VerticalLayoutGroupKludge;

	private RectTransform DialogRectTransform;

	enum HelpArrowNames {
		TOPLEFT, TOPCENTER, TOPRIGHT,
		BOTTOMLEFT, BOTTOMCENTER, BOTTOMRIGHT,
		MAXARROWS
	};

	// Use this for initialization
	void OnEnable () {
		DialogRectTransform = GetComponent<RectTransform> ();
	}

	public void Oni2Localize() {
		PositionDialog (HelpTargetRectTransform);
	}

	// Update is called once per frame
	void Update () {
		if (HelpTargetRectTransform != null) {
			PositionDialog (HelpTargetRectTransform);
		}
	}

	public void UpdateDynamicHelpTarget(RectTransform targetRectTransform) {
		if (HelpTargetRectTransform == null || targetRectTransform == null)
			return;

		var canvases = GetComponentsInParent<Canvas> ();
		Canvas rootCanvas = canvases [canvases.Length - 1];

		Vector3 targetScreenPosition = targetRectTransform.TransformPoint (Vector2.zero) / rootCanvas.scaleFactor;
		Vector2 proposedDialogLocation = new Vector2 (targetScreenPosition.x, targetScreenPosition.y);
		Vector3 finalPos = new Vector3 (proposedDialogLocation.x, proposedDialogLocation.y) * rootCanvas.scaleFactor;

		GameObject helpTarget = HelpTargetRectTransform.gameObject;
		RectTransform helpTargetRect = helpTarget.GetComponent<RectTransform> ();
		helpTargetRect.position = finalPos;
	}

	public void UpdateHelpTarget(RectTransform targetRectTransform) {
		HelpTargetRectTransform = targetRectTransform;
	}

	private void PositionDialog(RectTransform targetRectTransform) {

		if (HelpTargetRectTransform == null)
			return;

		var canvases = GetComponentsInParent<Canvas> ();
		if (canvases.Length < 1)
			return;
		
		Canvas rootCanvas = canvases[canvases.Length-1];

		Vector3 targetScreenPosition = targetRectTransform.TransformPoint (Vector2.zero) / rootCanvas.scaleFactor;
		Vector2 proposedDialogLocation = new Vector2 (targetScreenPosition.x, targetScreenPosition.y);


		float targetRectWidth = targetRectTransform.sizeDelta.x;
		float targetRectHeight = targetRectTransform.sizeDelta.y;

		proposedDialogLocation.x += (0.5f - targetRectTransform.pivot.x) * targetRectWidth;
		proposedDialogLocation.y += (0.5f - targetRectTransform.pivot.y) * targetRectHeight;

		// position this dialog box at the center anchor of the target dialog box
		Vector2 targetAnchor = new Vector2( 0.5f * (targetRectTransform.anchorMin.x + targetRectTransform.anchorMax.x),
			0.5f * (targetRectTransform.anchorMin.y + targetRectTransform.anchorMax.y) );
		DialogRectTransform.anchorMin = targetAnchor;
		DialogRectTransform.anchorMax = targetAnchor;

		// position the helper arrows
		// ...but first figure out if we are in the upper half or lower half of the screen
		float screenWidth = rootCanvas.pixelRect.width / rootCanvas.scaleFactor;
		float screenHeight = rootCanvas.pixelRect.height / rootCanvas.scaleFactor;
		float yKludge = 0f;

		if (VerticalLayoutGroupKludge != null) {
			var currentPosition = HelpArrows [(int)HelpArrowNames.TOPLEFT].sizeDelta;
			var arrowHeight = currentPosition.y;
			yKludge = -(VerticalLayoutGroupKludge.spacing) - (arrowHeight * 0.5f);
		}
		UpdateArrows (yKludge);

		int HelpArrowPositionX = 0;
		bool useUpArrows = true;
		if (targetScreenPosition.y < screenHeight * 0.5f) {
			HelpArrowPositionX = 3;
			useUpArrows = false;
		}

		if (reverseUpDownArrows) { 
			useUpArrows = !useUpArrows;
			if (HelpArrowPositionX == 3)
				HelpArrowPositionX = 0;
			else
				HelpArrowPositionX = 3;
		}

		// ...and now the left to right part
		if (targetScreenPosition.x > screenWidth * 0.85f)
			HelpArrowPositionX += 2;
		else if (targetScreenPosition.x > screenWidth * 0.15f)
			HelpArrowPositionX += 1;

		// Show the appropriate arrow...
		for (int i = 0; i < 6; i++) {
			if (i == HelpArrowPositionX && !HideArrows)
				HelpArrows [i].gameObject.SetActive (true);
			else
				HelpArrows [i].gameObject.SetActive (false);
		}

		var helpArrow = HelpArrows [HelpArrowPositionX];
		RectTransform helpArrowRect = helpArrow.GetComponent<RectTransform>();
		proposedDialogLocation.x -= helpArrowRect.anchoredPosition.x;
		proposedDialogLocation.y -= helpArrowRect.anchoredPosition.y;
		if (useUpArrows) {
			proposedDialogLocation.y -= (targetRectTransform.sizeDelta.y / 2.0f) - (yKludge);
		} else {
			proposedDialogLocation.y += (targetRectTransform.sizeDelta.y / 2.0f) + (yKludge);
		}

		//final position:
		Vector3 finalPos = new Vector3 (proposedDialogLocation.x, proposedDialogLocation.y) * rootCanvas.scaleFactor;
		DialogRectTransform.position = finalPos;
	}

	private void UpdateArrows(float yKludge = 0f) {

		// TOP
		float HelpArrowPositionX = -DialogRectTransform.sizeDelta.x * 0.45f;
		float HelpArrowPositionY = (DialogRectTransform.sizeDelta.y / 2.0f) + yKludge;
		float AarrowDimX = HelpArrows [(int)HelpArrowNames.TOPLEFT].sizeDelta.x;
		float AarrowDimY = HelpArrows [(int)HelpArrowNames.TOPLEFT].sizeDelta.y;

		HelpArrows [(int)HelpArrowNames.TOPLEFT].anchoredPosition = new Vector2 (
			HelpArrowPositionX + AarrowDimX, 
			HelpArrowPositionY + (AarrowDimY * 0.3f));

		HelpArrowPositionX = 0f;
		HelpArrowPositionY = (DialogRectTransform.sizeDelta.y / 2.0f) + yKludge;
		AarrowDimX = HelpArrows [(int)HelpArrowNames.TOPCENTER].sizeDelta.x;
		AarrowDimY = HelpArrows [(int)HelpArrowNames.TOPCENTER].sizeDelta.y;

		HelpArrows [(int)HelpArrowNames.TOPCENTER].anchoredPosition = new Vector2 (
			HelpArrowPositionX, 
			HelpArrowPositionY + (AarrowDimY * 0.3f));

		HelpArrowPositionX = DialogRectTransform.sizeDelta.x * 0.45f;
		HelpArrowPositionY = (DialogRectTransform.sizeDelta.y / 2.0f) + yKludge;
		AarrowDimX = HelpArrows [(int)HelpArrowNames.TOPRIGHT].sizeDelta.x;
		AarrowDimY = HelpArrows [(int)HelpArrowNames.TOPRIGHT].sizeDelta.y;

		HelpArrows [(int)HelpArrowNames.TOPRIGHT].anchoredPosition = new Vector2 (
			HelpArrowPositionX - AarrowDimX, 
			HelpArrowPositionY + (AarrowDimY * 0.3f));

		//BOTTOM
		HelpArrowPositionX = -DialogRectTransform.sizeDelta.x * 0.45f;
		HelpArrowPositionY = -(DialogRectTransform.sizeDelta.y / 2.0f) + yKludge;
		AarrowDimX = HelpArrows [(int)HelpArrowNames.BOTTOMLEFT].sizeDelta.x;
		AarrowDimY = HelpArrows [(int)HelpArrowNames.BOTTOMLEFT].sizeDelta.y;

		HelpArrows [(int)HelpArrowNames.BOTTOMLEFT].anchoredPosition = new Vector2 (
			HelpArrowPositionX + AarrowDimX, 
			HelpArrowPositionY - (AarrowDimY * 0.5f));

		HelpArrowPositionX = 0;
		HelpArrowPositionY = -(DialogRectTransform.sizeDelta.y / 2.0f) + yKludge;
		AarrowDimX = HelpArrows [(int)HelpArrowNames.BOTTOMCENTER].sizeDelta.x;
		AarrowDimY = HelpArrows [(int)HelpArrowNames.BOTTOMCENTER].sizeDelta.y;

		HelpArrows [(int)HelpArrowNames.BOTTOMCENTER].anchoredPosition = new Vector2 (
			HelpArrowPositionX, 
			HelpArrowPositionY - (AarrowDimY * 0.5f));

		HelpArrowPositionX = DialogRectTransform.sizeDelta.x * 0.45f;
		HelpArrowPositionY = -(DialogRectTransform.sizeDelta.y / 2.0f) + yKludge;
		AarrowDimX = HelpArrows [(int)HelpArrowNames.BOTTOMRIGHT].sizeDelta.x;
		AarrowDimY = HelpArrows [(int)HelpArrowNames.BOTTOMRIGHT].sizeDelta.y;

		HelpArrows [(int)HelpArrowNames.BOTTOMRIGHT].anchoredPosition = new Vector2 (
			HelpArrowPositionX - AarrowDimX, 
			HelpArrowPositionY - (AarrowDimY * 0.5f));
	}
	}
