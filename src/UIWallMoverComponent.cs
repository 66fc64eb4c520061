/*
 * Draggable arrow overlay for one wall surface that appears only while that surface is hidden, and
 * turns drags on itself into move requests for the parent room editor. A pointer down on the image
 * arms the control, after which every global touch move sends the first touch's delta for this
 * surface type, and the end of the touch disarms it. Surface visibility events switch it between
 * Off and OnAndIdle and fade the arrow in or out. The parent is told through
 * BroadCastControlUpdateRequest when a drag starts (true) and ends (false).
 */
using UnityEngine;
using TouchScript;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class UIWallMoverComponent : MonoBehaviour, IPointerDownHandler
{
	public enum ControlState
	{
		Off,
		OnAndIdle,
		OnAndUsing
	};

	public SurfaceManager.SurfaceType surfaceType;
	/// <summary>
	/// Mirrors the inverse of the surface's visibility: true when the surface is hidden and the
	/// arrow should be offered.
	/// </summary>
	bool isShowing = false;

    Image image;

	public RoomEditorViewComponent ParentUIControl;

    ControlState state = ControlState.Off;

    Color startColor = Color.white;

	void Start () 
	{
        image = GetComponent<Image>();
        image.enabled = false;

        SurfaceManager.OnSurfaceVisibilityChanged += HandleSurfaceVisibilityChanged;
		startColor = image.color;

		// Touch moves and ends come from the global TouchManager rather than the UI event system,
		// so a drag that starts on the arrow keeps working after the finger leaves it.
		TouchManager.Instance.TouchesMoved += TouchManager_Instance_TouchesMoved;
		TouchManager.Instance.TouchesEnded += TouchManager_Instance_TouchesEnded;
	}

	void OnDestroy()
	{
		SurfaceManager.OnSurfaceVisibilityChanged -= HandleSurfaceVisibilityChanged;
		if (TouchManager.Instance != null)
		{
			TouchManager.Instance.TouchesMoved -= TouchManager_Instance_TouchesMoved;
			TouchManager.Instance.TouchesEnded -= TouchManager_Instance_TouchesEnded;
		}
	}

	void TouchManager_Instance_TouchesEnded (object sender, TouchEventArgs e)
	{
		if (state == ControlState.OnAndUsing)
		{
			// If the surface became visible mid-drag, HandleSurfaceVisibilityChanged left the
			// state at OnAndUsing, so isShowing is false here and the arrow fades out now.
			if (isShowing)
			{
				state = ControlState.OnAndIdle;
				image = GetComponent<Image>();
				Color c = startColor;
				c.a = 0.75f;
				image.color = c;
			}
			else
			{
				state = ControlState.Off;
				SetArrowVisibility(isShowing);
			}

			if (ParentUIControl != null)
				ParentUIControl.BroadCastControlUpdateRequest(false);
		}
	}

	void TouchManager_Instance_TouchesMoved (object sender, TouchEventArgs e)
	{
		if (state == ControlState.OnAndUsing)
		{
			if (ParentUIControl != null)
			{
				// Only the first touch is used; its per-event screen delta is forwarded, so the
				// parent receives the drag incrementally.
				Vector2 transformValue = e.Touches[0].Position - e.Touches[0].PreviousPosition;
				ParentUIControl.SendSurfaceMoveRequest(surfaceType, transformValue);
			}
		}
	}

	void HandleSurfaceVisibilityChanged (SurfaceManager.SurfaceType type, bool isVisible, bool isMoveable)
	{
		if (type == surfaceType)
		{
			// Updates when the hidden state or the moveable flag disagrees with isShowing; for
			// example isShowing true with isMoveable false hides the arrow while keeping the state
			// OnAndIdle.
			bool requiresUpdate = isShowing != !isVisible || isShowing != isMoveable;

			if (requiresUpdate)
			{
				isShowing = !isVisible;

				// An active drag is not interrupted when the surface reappears; the touch-end
				// handler finishes it.
				if (isVisible && state == ControlState.OnAndUsing)
					return;
				
				state = isShowing ? ControlState.OnAndIdle : ControlState.Off;
				SetArrowVisibility(isShowing && isMoveable);
			}
		}
	}

	void SetArrowVisibility(bool isVisible)
	{
		float val = (isVisible) ? 0.75f : 0f;

		// Starting at alpha 0 makes the arrow fade in from transparent to 0.75 over 0.25 seconds.
		if (isVisible)
		{
            image.enabled = true;
			Color c = startColor;
			c.a = 0f;
			image.color = c;
		}

		// Cancelling first stops an earlier fade from overriding this one.
		LeanTween.cancel(gameObject);
		LeanTween.alpha(transform as RectTransform, val, 0.25f).setOnComplete(() => 
		{
			// Unity's overloaded equality reports a destroyed component as null, so the callback
			// does nothing if the object went away during the tween.
			if (this == null)
			{
				return;
			}

			// The image is disabled only if the arrow is still meant to be hidden when the fade
			// ends.
			if (!isShowing)
            {
                image.enabled = false;
            }
		});
	}

	public void OnPointerDown(PointerEventData eventData)
    {
        // Only an idle, shown arrow can start a drag; while Off the press is ignored.
        if (state == ControlState.OnAndIdle)
        {
	        state = ControlState.OnAndUsing;
	        image = GetComponent<Image>();
	        Color c = startColor;
	        c.a = 1f;
	        image.color = c;

	        if (ParentUIControl != null)
	        	ParentUIControl.BroadCastControlUpdateRequest(true);
		}
    }
}
