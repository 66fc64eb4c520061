// Stand-in for OpenCVForUnity.Utils: the bridge between Unity textures and Mats. Texture pixels
// (row 0 = bottom, Unity) are flipped vertically to the Mat's top-row-first order and back.
// Mat types: CV_8UC4 (RGBA), CV_8UC3 (RGB), CV_8UC1 (grey; R=G=B and A=255 on the way out).
using System;
using UnityEngine;
using static OpenCVForUnity.NativeMethods;

namespace OpenCVForUnity
{
    public class Utils
    {
        public static unsafe void texture2DToMat(Texture2D texture2D, Mat mat)
        {
            CheckMat(mat, texture2D);
            Color32[] pixels = texture2D.GetPixels32();
            if (pixels.Length != texture2D.width * texture2D.height)
                throw new ArgumentException("The texture's pixels do not match its size.");
            fixed (Color32* p = pixels)
                Check(genie_utils_rgba_to_mat(p, texture2D.width, texture2D.height, mat.Handle));
        }

        public static void matToTexture2D(Mat mat, Texture2D texture2D)
        {
            matToTexture2D(mat, texture2D, null);
        }

        // bufferColors, when given, is filled and handed to the texture instead of a new array.
        public static unsafe void matToTexture2D(Mat mat, Texture2D texture2D, Color32[] bufferColors)
        {
            CheckMat(mat, texture2D);
            int count = texture2D.width * texture2D.height;
            Color32[] pixels = bufferColors ?? new Color32[count];
            if (pixels.Length != count)
                throw new ArgumentException("The buffer must hold width * height colours.");
            fixed (Color32* p = pixels)
                Check(genie_utils_mat_to_rgba(mat.Handle, p, texture2D.width, texture2D.height));
            texture2D.SetPixels32(pixels);
            texture2D.Apply();
        }

        static void CheckMat(Mat mat, Texture2D texture2D)
        {
            if (mat == null || texture2D == null)
                throw new ArgumentNullException(mat == null ? "mat" : "texture2D");
            if (mat.cols() != texture2D.width || mat.rows() != texture2D.height)
                throw new ArgumentException("The Mat and the Texture2D must have the same size.");
            int t = mat.type();
            if (t != CvType.CV_8UC4 && t != CvType.CV_8UC3 && t != CvType.CV_8UC1)
                throw new ArgumentException("The Mat must be CV_8UC4, CV_8UC3 or CV_8UC1.");
        }
    }
}
