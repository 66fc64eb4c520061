using UnityEngine;

/// <summary>
/// The arm of an L-shaped counter: as deep as its parent, with a length (along z) the user scales with the secondary scale button.
/// </summary>
public class SubCounterExtendable : SubCounter
{
    /// <summary>
    /// Keeps the arm's length in the room when the parent's depth changes.
    /// </summary>
    public override void HandleCounterScaleZRequest(Vector3 oldParentScale, Vector3 newParentScale)
    {
        base.HandleCounterScaleZRequest(oldParentScale, newParentScale);
        SetLocalLength(transform.localScale.z * oldParentScale.z / newParentScale.z);
    }

    /// <summary>
    /// Only the arm's length follows the gesture; its depth stays its parent's.
    /// </summary>
    public override void HandleCounterScaleBy(Vector3 scaleByAmount)
    {
        float width = transform.localScale.x;
        base.HandleCounterScaleBy(scaleByAmount);

        Vector3 localScale = transform.localScale;
        localScale.x = width;
        transform.localScale = localScale;
        SetLocalLength(localScale.z);
    }
}
