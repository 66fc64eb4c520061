// Stand-in for UnityEngine.Texture: the base of textures (size and sampling settings as plain state).
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width => m_Width;

        public virtual int height => m_Height;

        public int anisoLevel { get; set; } = 1;

        public float mipMapBias { get; set; }
    }
}
