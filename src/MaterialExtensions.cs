using UnityEngine;

public static class MaterialExtensions
{
    /// <summary>
    /// Sets the material's opacity: the alpha of its colour (1 is opaque).
    /// </summary>
    public static void SetSemiTransparent(this Material material, float alpha)
    {
        Color color = material.color;
        color.a = alpha;
        material.color = color;
    }
}
