/*
 * A release-aware slider that can drive a ScrollRect's horizontal position or follow it, both on
 * the 0 to 1 normalized scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderAsScrollbar : SliderOnPointerUp
{
    // Updates the ScrollRect to reflect the slider position
    public void PassValueToScrollRect(ScrollRect scrollRect)
    {
        scrollRect.horizontalNormalizedPosition = this.normalizedValue;
    }

    public void UpdateFromScrollRect(ScrollRect scrollRect)
    {
        this.normalizedValue = scrollRect.horizontalNormalizedPosition;
    }
}
