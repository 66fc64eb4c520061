/*
 * Handles pointer-down with an empty body, so presses on this view stop here without any action.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FilterPanelViewComponent : ViewComponent, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        
    }
}
