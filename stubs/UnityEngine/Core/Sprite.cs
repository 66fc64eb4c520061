// Stand-in for UnityEngine.Sprite: a texture region with a pivot (no rendering).
using System;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit;

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = pivot;
            sprite.m_PixelsPerUnit = pixelsPerUnit;
            return sprite;
        }

        public Texture2D texture => m_Texture;

        public Rect rect => m_Rect;

        // In pixels, as Unity's Sprite.pivot.
        public Vector2 pivot => Vector2.Scale(m_Pivot, m_Rect.size);

        public float pixelsPerUnit => m_PixelsPerUnit;

        internal override Object CloneObject() => Create(m_Texture, m_Rect, m_Pivot, m_PixelsPerUnit);
    }
}
