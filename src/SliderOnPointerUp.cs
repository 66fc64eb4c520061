/*
 * A Slider that reports its value once per press and once per release: OnSliderPressed after the
 * base pointer-down handling, OnSliderDone after the base pointer-up handling, so listeners need
 * not react to every intermediate change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// Allows us to create an event that fires only after we unclick the mouse
public class SliderOnPointerUp : Slider, IPointerUpHandler
{
    public delegate void OnSliderPointerUp(float value);
    public event OnSliderPointerUp OnSliderDone;

    public delegate void OnSliderPointerDown(float value);
    public event OnSliderPointerUp OnSliderPressed;

    override public void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        if (OnSliderDone != null)
        {
            OnSliderDone(value);
        }
    }

    override public void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        if (OnSliderPressed != null)
        {
            OnSliderPressed(value);
        }
    }
}
