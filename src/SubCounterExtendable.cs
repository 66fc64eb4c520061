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
    /// Only the arm's length follows the gesture; its depth stays its parent's. Its scale is relative to its parent's, so its
    /// least length in the room (the counter's least depth) is taken in its parent's units.
    /// </summary>
    public override void HandleCounterScaleBy(Vector3 scaleByAmount)
    {
        float factor = CmScaleVectorToMultiplicationVector(scaleByAmount).z;
        float least = Singleton<ProjectEditor>.Instance.DefaultCounterSettings.MinCounterDepth / transform.parent.lossyScale.z;
        SetLocalLength(Mathf.Max(savedCounterLocalScale.z * factor, least));
        ResizeCounterTexture();
    }
}
