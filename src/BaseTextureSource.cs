using UnityEngine;

/// <summary>
/// A component that produces a texture (the camera panel's live picture).
/// </summary>
public abstract class BaseTextureSource : MonoBehaviour
{
    public abstract Texture2D GetTexture();
}
