using UnityEngine;

namespace DeveloperTools
{
    /// <summary>
    /// Texture helpers as extension methods; the work is done by PhotoCaptureUtils.
    /// </summary>
    public static class Texture2DExtensions
    {
        public static Texture2D ResizeAndCropAsNeeded(this Texture2D source, int targetWidth, int targetHeight)
        {
            return PhotoCaptureUtils.ResizeAndCropAsNeeded(source, targetWidth, targetHeight);
        }
    }
}
