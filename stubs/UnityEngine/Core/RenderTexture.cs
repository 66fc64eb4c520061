// Stand-in for UnityEngine.RenderTexture: a render target holding a Color32 pixel buffer
// (row 0 = bottom row) that Camera.Render may fill and Texture2D.ReadPixels reads.
using System;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        // The rendered pixels, width * height, bottom row first.
        internal Color32[] pixels;

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            pixels = new Color32[Math.Max(width, 0) * Math.Max(height, 0)];
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public bool autoGenerateMips { get; set; } = true;

        public void Release() { }
    }
}
