/*
 * A ScrollRect that raises static events when a drag begins and whenever its scroll position
 * reaches or leaves the top.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProjectScrollRect : ScrollRect
{
    public delegate void BeginDrag();
    /// <summary>
    /// The event is static, so subscribers hear drag starts from every ProjectScrollRect instance.
    /// </summary>
    public static event BeginDrag OnStartDrag;

    public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        OnStartDrag?.Invoke();
    }

    public delegate void AtOrigin();
    public static event AtOrigin OnAtOrigin;

    public delegate void AwayFromOrigin();
    public static event AwayFromOrigin OnAwayFromOrigin;

    public void OnScrolled(Vector2 newPos)
    {
        // In a normalized scroll position, y of 1 is the top. Each call fires one of the two
        // events, so they repeat on every scroll update.
        if (newPos.y >= 1f)
        {
            OnAtOrigin?.Invoke();
        }
        else
        {
            OnAwayFromOrigin?.Invoke();
        }
    }
}
