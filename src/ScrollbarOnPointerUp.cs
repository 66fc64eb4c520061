/*
 * A Scrollbar that raises OnScrollbarDone with its current value when the pointer is released,
 * after the base release handling runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ScrollbarOnPointerUp : Scrollbar
{
    public delegate void OnScrollbarPointerUp(float value);
    public event OnScrollbarPointerUp OnScrollbarDone;


    override public void OnPointerUp(PointerEventData eventData)
    {

        base.OnPointerUp(eventData);
        if (OnScrollbarDone != null)
        {
            OnScrollbarDone(this.value);
        }

    }
}
