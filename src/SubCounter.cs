using UnityEngine;
using IO.Swagger.Model;

/// <summary>
/// A part of a CompositeCounter (a rounded end, the arm of an L, a waterfall side) that follows its parent counter's scale.
/// Its local size and place are kept relative to the values it has in the prefab for a unit-sized parent: its width along
/// the parent's x follows the parent's depth, and its distance beyond the parent's end follows its own width.
/// </summary>
public class SubCounter : Counter
{
    private bool prefabLayoutKnown;
    private Vector3 prefabLocalScale;
    private Vector3 prefabLocalPosition;

    protected Vector3 PrefabLocalScale
    {
        get
        {
            RememberPrefabLayout();
            return prefabLocalScale;
        }
    }

    /// <summary>
    /// Fits the part to a new parent scale: its width along x is the parent's depth.
    /// </summary>
    public virtual void SetScaleX(Vector3 parentScale)
    {
        SetLocalWidth(PrefabLocalScale.x * parentScale.z / parentScale.x, parentScale);
    }

    public virtual void HandleCounterScaleZRequest(Vector3 oldParentScale, Vector3 newParentScale)
    {
        SetScaleX(newParentScale);
        foreach (CounterEdge counterEdge in CounterEdges)
        {
            counterEdge.HandleCounterScaleZRequest(Vector3.Scale(oldParentScale, transform.localScale), Vector3.Scale(newParentScale, transform.localScale));
        }
    }

    public void HandleCounterScaleXRequest(Vector3 oldParentScale, Vector3 newParentScale)
    {
        SetScaleX(newParentScale);
    }

    /// <summary>
    /// The part's base takes the composite's base scale (its height and inset).
    /// </summary>
    public virtual void ApplyScaleAndInsetToCounterBase(Vector3 floorLocalPosition, Vector3 compositeLocalScale)
    {
        if (CounterBase != null)
        {
            CounterBase.localScale = compositeLocalScale;
        }
    }

    /// <summary>
    /// Continues the parent's texture over the part: same scale per unit of size, offset to start where the parent's ends.
    /// </summary>
    public void ResizeCounterTexture(Vector3 parentScale, Vector2 mainTextureScale, RoomObjectSelection roomObjectSelection)
    {
        Renderer partRenderer = GetComponent<Renderer>();
        if (partRenderer == null)
        {
            return;
        }

        Vector3 localScale = transform.localScale;
        Vector2 partTextureScale = new Vector2(mainTextureScale.x * localScale.z, mainTextureScale.y * localScale.x);
        Vector2 parentOffset = new Vector2(0.5f * (1f - mainTextureScale.x), 0.5f * (1f - mainTextureScale.y));
        Vector2 offset = parentOffset;
        offset.y = transform.localPosition.x >= 0f ? parentOffset.y + mainTextureScale.y : parentOffset.y - partTextureScale.y;

        Material material = partRenderer.material;
        material.mainTextureScale = partTextureScale;
        material.mainTextureOffset = offset;

        foreach (CounterEdge counterEdge in CounterEdges)
        {
            counterEdge.ResizeTexture(parentScale, mainTextureScale, partTextureScale, localScale.z, roomObjectSelection);
        }
    }

    public void SetTexture(Vector3 parentScale, Texture2D texture, Vector2 mainTextureScale, RoomObjectSelection roomObjectSelection, float glossiness)
    {
        Renderer partRenderer = GetComponent<Renderer>();
        if (partRenderer != null)
        {
            partRenderer.material.mainTexture = texture;
            partRenderer.material.SetFloat("_Glossiness", glossiness);
        }
        SetCounterEdgeTextures(texture, glossiness);
        ResizeCounterTexture(parentScale, mainTextureScale, roomObjectSelection);
    }

    /// <summary>
    /// A part's texture follows its composite counter's, so resizing goes through the top counter.
    /// </summary>
    public override void ResizeCounterTexture()
    {
        if (TopCounter != this)
        {
            TopCounter.ResizeCounterTexture();
        }
    }

    protected void SetLocalWidth(float width, Vector3 parentScale)
    {
        RememberPrefabLayout();
        Vector3 localScale = transform.localScale;
        localScale.x = width;
        transform.localScale = localScale;

        Vector3 localPosition = transform.localPosition;
        localPosition.x = BeyondParentEnd(prefabLocalPosition.x, prefabLocalScale.x, width);
        transform.localPosition = localPosition;

        foreach (CounterEdge counterEdge in CounterEdges)
        {
            counterEdge.SetScaleX(Vector3.Scale(parentScale, localScale));
        }
    }

    protected void SetLocalLength(float length)
    {
        RememberPrefabLayout();
        Vector3 localScale = transform.localScale;
        localScale.z = length;
        transform.localScale = localScale;

        Vector3 localPosition = transform.localPosition;
        localPosition.z = BeyondParentEnd(prefabLocalPosition.z, prefabLocalScale.z, length);
        transform.localPosition = localPosition;
    }

    /// <summary>
    /// The centre of a part of the given size, as far beyond (or inside) the parent's end at 0.5 as in the prefab, per unit of its size.
    /// </summary>
    private static float BeyondParentEnd(float prefabPosition, float prefabSize, float size)
    {
        if (Mathf.Approximately(prefabSize, 0f))
        {
            return prefabPosition;
        }
        float beyondPerSize = (Mathf.Abs(prefabPosition) - 0.5f) / prefabSize;
        return (prefabPosition < 0f ? -1f : 1f) * (0.5f + beyondPerSize * size);
    }

    private void RememberPrefabLayout()
    {
        if (!prefabLayoutKnown)
        {
            prefabLocalScale = transform.localScale;
            prefabLocalPosition = transform.localPosition;
            prefabLayoutKnown = true;
        }
    }
}
