// Stand-in for UnityEngine.Sprite: a region of a texture (no rendering).

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = pivot;
            return sprite;
        }

        public Texture2D texture => m_Texture;

        internal override Object CloneObject() => Create(m_Texture, m_Rect, m_Pivot);
    }
}
