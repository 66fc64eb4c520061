using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Horizontal list that does not stretch to the parent width.
/// </summary>
public class HorizontalList : HorizontalLayoutGroup
{


    /// <summary>
    /// Calculates the layout input horizontal.
    /// </summary>
    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        // Pins width to the computed minimum so the list hugs its children rather than the parent.
        rectTransform.sizeDelta = new Vector2(minWidth, rectTransform.sizeDelta.y);
    }

}
