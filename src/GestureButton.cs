using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Button that raises events when it is pressed and released.
/// </summary>
public class GestureButton : Button
{
    /// <summary>
    /// Delegate for when button is released.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public delegate void ButtonUp(PointerEventData eventData);
    /// <summary>
    /// Occurs when on button up.
    /// </summary>
    public event ButtonUp OnButtonUp;

    /// <summary>
    /// Delegate for when button is pressed.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public delegate void ButtonDown(PointerEventData eventData);
    /// <summary>
    /// Occurs when on button down.
    /// </summary>
    public event ButtonUp OnButtonDown;

    /// <summary>
    /// Raises the button up event.
    /// </summary>
    public override void OnPointerUp(PointerEventData eventData)
    {
        // The base Button updates its pressed state before listeners run.
        base.OnPointerUp(eventData);
        // The event is null when nobody has subscribed.
        if (OnButtonUp != null)
        {
            OnButtonUp(eventData);
        }
    }

	/// <summary>
	/// Raises the button down event.
	/// </summary>
	public override void OnPointerDown(PointerEventData eventData)
	{
		// Same order as OnPointerUp: base press handling first, then OnButtonDown.
		base.OnPointerDown(eventData);
		if (OnButtonDown != null)
		{
			OnButtonDown(eventData);
		}
	}
}
