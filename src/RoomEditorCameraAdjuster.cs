/*
 * Turns a drag on the screen into a small camera rotation for the selected mode, one axis at a
 * time. The caller sets Mode, uses HandleTouchStart to learn whether a gesture should be handled,
 * and then calls HandleTouchMove each frame to get the change. HandleTouchMove reads only the
 * first active touch from TouchManager. The three-finger helpers find the finger whose x lies
 * between the other two, then measure how the outer fingers move while that one holds still.
 */
using System;
using UnityEngine;
using TouchScript;
using TouchScript.Gestures;

public class RoomEditorCameraAdjuster {

	public enum CameraRotationMode {
		None,
		Yaw,
		Pitch,
		Roll
	}

	private CameraRotationMode mode = CameraRotationMode.None;
	/// <summary>
	/// Setting Mode, even to its current value, resets totalAdjust to zero.
	/// </summary>
	public CameraRotationMode Mode {
		get {
			return mode;
		} 
		set {
			mode = value;
			totalAdjust = 0f;
		}
	}

	private bool isHandlingGesture = false;

	// track total rotation done
	private float totalAdjust = 0f;

	/// <summary>
	/// Screen units of drag per unit of angle change: a 60-unit drag in one frame yields 2.
	/// </summary>
	private float SCREEN_DELTA_TO_ANGLE_CHANGE_RATIO = 30f;

	private int centerPoint = -1;

	/// <summary>
	/// Returns true for any mode except None; receiver, sender and e are not read.
	/// </summary>
	public bool HandleTouchStart(ScreenTransformGesture receiver, object sender, System.EventArgs e) {

		if (Mode == CameraRotationMode.None)
			return false;

		return true;
	}

	// only Z (Roll), X (Pitch) or Y (Yaw) will be set
	public Vector3 HandleTouchMove(ScreenTransformGesture receiver, object sender, System.EventArgs e) {

		if (Mode == CameraRotationMode.None)
			return Vector3.zero;

		// Needs at least one active touch; extra fingers are ignored.
		var firstTouchPos = TouchManager.Instance.ActiveTouches[0].Position;
		var firstTouchPreviousPos = TouchManager.Instance.ActiveTouches[0].PreviousPosition;
		Vector2 framePanDelta = (firstTouchPos - firstTouchPreviousPos);

		switch (Mode) {
		case CameraRotationMode.Pitch:
			// Pitch uses vertical drag on X with the same sign: 30 units up gives +1.
			return ( new Vector3 (framePanDelta.y / SCREEN_DELTA_TO_ANGLE_CHANGE_RATIO, 0f, 0f) );
		case CameraRotationMode.Roll:
			return ( new Vector3 (0f, 0f, framePanDelta.x / SCREEN_DELTA_TO_ANGLE_CHANGE_RATIO) );
		case CameraRotationMode.Yaw:
			// debug only for now...
			totalAdjust += -framePanDelta.x / SCREEN_DELTA_TO_ANGLE_CHANGE_RATIO;

			// Yaw negates horizontal drag: 30 units right gives -1 on Y, and the same amount is
			// added to totalAdjust.
			return ( new Vector3 (0f,  -framePanDelta.x / SCREEN_DELTA_TO_ANGLE_CHANGE_RATIO, 0f) );
		default:
			return Vector3.zero;
		}
	}

	public void HandleTouchEnd(ScreenTransformGesture receiver, object sender, System.EventArgs e) {

	}

	// Find the direction of movement (positive or negative) around the center point axis
	// returns 0 if the center finger isn't holding still
	private float MovementAroundCenterPointExtents() {
		// centerPoint stays -1 unless DetermineCenterFingerPoint found a middle finger among three
		// touches. The other two are reached with indices taken mod 3.
		if (centerPoint >= 0) {

			var TouCenter = TouchManager.Instance.ActiveTouches[centerPoint].Position - TouchManager.Instance.ActiveTouches[centerPoint].PreviousPosition;
			var TouCenterLeft = TouchManager.Instance.ActiveTouches[(centerPoint + 1) % 3].Position - TouchManager.Instance.ActiveTouches[(centerPoint + 1) % 3].PreviousPosition;
			var TouCenterRight = TouchManager.Instance.ActiveTouches[(centerPoint + 2) % 3].Position - TouchManager.Instance.ActiveTouches[(centerPoint + 2) % 3].PreviousPosition;

			// movement of outer fingers must be (at least) twice that of the center finger...
			if ((TouCenter.sqrMagnitude < (TouCenterLeft.sqrMagnitude / 2.0f)) &&
				(TouCenter.sqrMagnitude < (TouCenterRight.sqrMagnitude / 2.0f))) {

				// Each outer finger is reduced to its larger signed component, so a move of (3,
				// -5) gives -5. The larger of the two wins. This is only reached when the center
				// finger's squared motion is under half of each outer finger's.
				float posLeft = (Mathf.Abs (TouCenterLeft.x) > Mathf.Abs (TouCenterLeft.y)) ? TouCenterLeft.x : TouCenterLeft.y;
				float posRight = (Mathf.Abs (TouCenterRight.x) > Mathf.Abs (TouCenterRight.y)) ? TouCenterRight.x : TouCenterRight.y;
				return (Mathf.Abs (posLeft) > Mathf.Abs (posRight)) ? posLeft : posRight;
			}
		}
		return 0f;
	}

	private void DetermineCenterFingerPoint() {
		centerPoint = -1;
		// Anything other than exactly three touches leaves centerPoint at -1.
		if (TouchManager.Instance.NumberOfTouches != 3)
			return;

		for (int i = 0; i < TouchManager.Instance.NumberOfTouches; i += 1) {
			TouchPoint center = TouchManager.Instance.ActiveTouches [(i) % 3];
			TouchPoint left = TouchManager.Instance.ActiveTouches [(i + 1) % 3];
			TouchPoint right = TouchManager.Instance.ActiveTouches [(i + 2) % 3];

			// The center finger's x must lie strictly between the other two, in either order. For
			// x values 100, 200 and 300, the touch at 200 is chosen; equal x values can leave no
			// center.
			if ((center.Position.x > left.Position.x && center.Position.x < right.Position.x) ||
				(center.Position.x < left.Position.x && center.Position.x > right.Position.x)) {
				centerPoint = i;
				break;
			}
		}
	}
}
