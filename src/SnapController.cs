/*
 * Turns the scroller's snapping off while the user drags so the content follows the pointer
 * freely, then turns it back on at release and asks the scroller to snap.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using EnhancedUI.EnhancedScroller;

public class SnapController : MonoBehaviour, IBeginDragHandler, IEndDragHandler {

	public EnhancedScroller scroller;

    #region IBeginDragHandler implementation

    public void OnBeginDrag (PointerEventData data)
	{
		scroller.snapping = false;
	}
	#endregion

    #region IEndDragHandler implementation

    public void OnEndDrag (PointerEventData data)
	{
		scroller.snapping = true;
		scroller.SetSnapAfterDrag();
	}
	#endregion
}
