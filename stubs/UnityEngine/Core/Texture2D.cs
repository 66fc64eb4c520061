// Stand-in for UnityEngine.Texture2D: an RGBA pixel store (row 0 = bottom row, as in Unity) with
// PNG/JPG load and save through StbImageSharp / StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        TextureFormat m_Format;
        bool m_MipChain;
        Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            m_MipChain = mipChain;
            m_Pixels = new Color32[Math.Max(width, 0) * Math.Max(height, 0)];
        }

        public TextureFormat format => m_Format;

        public Color[] GetPixels()
        {
            Color[] colors = new Color[m_Pixels.Length];
            for (int i = 0; i < colors.Length; i++) colors[i] = m_Pixels[i];
            return colors;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_Pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < colors.Length; i++) m_Pixels[i] = Store(colors[i]);
        }

        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != m_Pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < colors.Length; i++) m_Pixels[i] = Store(colors[i]);
        }

        // What the format keeps of a colour: RGB24 has no alpha, Alpha8 only alpha (read back as white).
        Color32 Store(Color32 c)
        {
            if (m_Format == TextureFormat.RGB24) c.a = 255;
            else if (m_Format == TextureFormat.Alpha8) { c.r = 255; c.g = 255; c.b = 255; }
            return c;
        }

        /// <summary>
        /// The body is empty here because the pixels live only in memory, whereas Unity uploads the
        /// changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // Copies from RenderTexture.active (the screen has no pixels here, so without one it reads black).
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                int ty = destY + y;
                if (ty < 0 || ty >= m_Height) continue;
                for (int x = 0; x < w; x++)
                {
                    int tx = destX + x;
                    if (tx < 0 || tx >= m_Width) continue;
                    Color32 c = new Color32(0, 0, 0, 255);
                    if (rt != null)
                    {
                        int rx = sx + x, ry = sy + y;
                        if (rx >= 0 && rx < rt.width && ry >= 0 && ry < rt.height) c = rt.pixels[ry * rt.width + rx];
                    }
                    m_Pixels[ty * m_Width + tx] = Store(c);
                }
            }
        }

        // Decodes a PNG or JPG; the texture takes the image's size and, as Unity documents, the format
        // ARGB32 for PNG and RGB24 for JPG.
        public bool LoadImage(byte[] data) => LoadImage(data, false);

        /// <summary>
        /// The markNonReadable argument is ignored, so the pixels stay readable afterwards. In
        /// Unity, passing true marks the texture non-readable, and later GetPixels calls on it
        /// fail.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            bool isPng = data.Length >= 8 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
            m_Format = isPng ? TextureFormat.ARGB32 : TextureFormat.RGB24;
            m_Width = image.Width;
            m_Height = image.Height;
            m_Pixels = new Color32[m_Width * m_Height];
            byte[] bytes = image.Data;
            for (int y = 0; y < m_Height; y++)
            {
                int src = (m_Height - 1 - y) * m_Width * 4;
                int dst = y * m_Width;
                for (int x = 0; x < m_Width; x++, src += 4)
                    m_Pixels[dst + x] = Store(new Color32(bytes[src], bytes[src + 1], bytes[src + 2], bytes[src + 3]));
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            bool rgb = m_Format == TextureFormat.RGB24;
            byte[] data = TopDownBytes(rgb ? 3 : 4);
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(data, m_Width, m_Height,
                    rgb ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        public byte[] EncodeToJPG(int quality)
        {
            byte[] data = TopDownBytes(3);
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(data, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, Mathf.Clamp(quality, 1, 100));
                return stream.ToArray();
            }
        }

        // The pixels as bytes with the top row first (image-file order).
        byte[] TopDownBytes(int channels)
        {
            byte[] data = new byte[m_Width * m_Height * channels];
            int i = 0;
            for (int y = m_Height - 1; y >= 0; y--)
            {
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    data[i++] = c.r;
                    data[i++] = c.g;
                    data[i++] = c.b;
                    if (channels == 4) data[i++] = c.a;
                }
            }
            return data;
        }

        internal override Object CloneObject()
        {
            Texture2D copy = new Texture2D(m_Width, m_Height, m_Format, m_MipChain);
            copy.m_Pixels = (Color32[])m_Pixels.Clone();
            copy.anisoLevel = anisoLevel;
            copy.mipMapBias = mipMapBias;
            return copy;
        }
    }
}
