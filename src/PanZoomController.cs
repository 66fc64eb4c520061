/*
 * Drives a pan-and-zoom target from a TouchScript screen-transform gesture on the assigned panel,
 * acting only while exactly two touches are down. When a gesture starts, the target's pivot moves
 * under the gesture's screen position. Each transform step and the completion event then forward
 * the gesture's position and scale deltas to the target.
 */
using UnityEngine;
using TouchScript.Gestures;

public class PanZoomController : MonoBehaviour {
  public ScreenTransformGesture PinchPanel; // The panel that we process input for zoom/pan on..
  public PanZoomable Zoomable; // The class to move in response to the user's zoom/pan gestures.

  /// <summary>
  /// Handlers are attached on enable and detached in OnDisable, so they stay inactive while
  /// disabled and are not added twice on re-enable.
  /// </summary>
  private void OnEnable() {
    PinchPanel.TransformStarted += PinchPanel_TransformStarted;
    PinchPanel.Transformed += PinchPanel_Transformed;
    PinchPanel.TransformCompleted += PinchPanel_TransformCompleted;
  }

  private void OnDisable() {
    PinchPanel.TransformStarted -= PinchPanel_TransformStarted;
    PinchPanel.Transformed -= PinchPanel_Transformed;
    PinchPanel.TransformCompleted -= PinchPanel_TransformCompleted;
  }

  private void PinchPanel_Transformed(object sender, System.EventArgs e) {
    // Only two-finger frames move or zoom; one- or three-finger frames are ignored.
    if (TouchScript.TouchManager.Instance.NumberOfTouches == 2) {
      if (PinchPanel.DeltaPosition != Vector3.zero) {
        Zoomable.DeltaPosition(PinchPanel.DeltaPosition);
      }

      // A DeltaScale of 1 means no scale change, and Approximately also skips float noise such as
      // 1.0000001.
      if (!Mathf.Approximately(PinchPanel.DeltaScale, 1f)) {
        Zoomable.DeltaZoom(PinchPanel.DeltaScale);
      }
    }
  }

  private void PinchPanel_TransformStarted(object sender, System.EventArgs e) {
    if (TouchScript.TouchManager.Instance.NumberOfTouches == 2) {
      // Re-pivoting at the start of the gesture makes the later zooms scale around the point
      // between the fingers.
      Zoomable.PivotToScreenPoint(PinchPanel.ScreenPosition);
    }
  }

  private void PinchPanel_TransformCompleted(object sender, System.EventArgs e) {
    if (TouchScript.TouchManager.Instance.NumberOfTouches == 2) {
        Zoomable.DeltaZoom(PinchPanel.DeltaScale);

      // Just apply these final changes, no bounds checking.
      if (PinchPanel.DeltaPosition != Vector3.zero) {
        Zoomable.DeltaPosition(PinchPanel.DeltaPosition);
      }

      if (!Mathf.Approximately(PinchPanel.DeltaScale, 1f)) {
        Zoomable.DeltaZoom(PinchPanel.DeltaScale);
      }
      
    }
  }
}
