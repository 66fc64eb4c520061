using UnityEngine;

/// <summary>
/// The waterfall side of a counter: a panel as thick as the counter at its end, running from the counter top down to the floor.
/// </summary>
public class WaterFallCounter : SubCounter
{
    /// <summary>
    /// The panel's thickness along the parent's x is the counter's thickness.
    /// </summary>
    public override void SetScaleX(Vector3 parentScale)
    {
        SetLocalWidth(PrefabLocalScale.x * parentScale.y / parentScale.x, parentScale);
    }

    /// <summary>
    /// The panel reaches from the top of the counter (0.5 in its parent) down to the floor, which lies compositeLocalScale.y
    /// counter thicknesses below the counter.
    /// </summary>
    public override void ApplyScaleAndInsetToCounterBase(Vector3 floorLocalPosition, Vector3 compositeLocalScale)
    {
        base.ApplyScaleAndInsetToCounterBase(floorLocalPosition, compositeLocalScale);

        Vector3 localScale = transform.localScale;
        localScale.y = 0.5f + compositeLocalScale.y;
        transform.localScale = localScale;

        Vector3 localPosition = transform.localPosition;
        localPosition.y = 0.5f - localScale.y / 2f;
        transform.localPosition = localPosition;
    }
}
