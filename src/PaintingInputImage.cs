/*
 * Exposes the project editor's input texture as OpenCV matrices that are built lazily and then
 * cached: RGB is read from the texture, HSV and YUV are converted from RGB, and Simplified and
 * LightingContributions run ImageSimplifier with the public blur settings. Each cache lives until
 * Unload disposes it, and the next getter call rebuilds it. Settings changed after a matrix is
 * cached have no effect on it until Unload.
 */
using UnityEngine;
using OpenCVForUnity;

public class PaintingInputImage : MonoBehaviour {
	
    // Eventually these may be saved in the JSON for painting state
    public BlurSettings FloodFillBlurSettings = BlurSettings.DefaultFloodFillBlurSettings;

    public BlurStrategy FloodFillBlurStrategy = BlurStrategy.DownsampleBlurUpsample;

    public ColorSpace FloodFillColorSpace = ColorSpace.YUV;

    public BlurSettings LightingContributionBlurSettings = BlurSettings.DefaultLightingContributionBlurSettings;

    public BlurStrategy LightingContributionBlurStrategy = BlurStrategy.DownsampleBlurUpsample;

    public BlurStrategy RenderStrategy = BlurStrategy.DownsampleBlurUpsample;

    /// <summary>
    /// Both this and Texture read the ProjectEditor singleton on every access instead of storing a
    /// copy.
    /// </summary>
    public FloodFillSettings StrokeFloodFillSettings
    {
        get
        {
            return Singleton<ProjectEditor>.Instance.DefaultFloodFillSettings;
        }
    }

    public Texture2D Texture { get{ return Singleton<ProjectEditor>.Instance.InputTexture; } }

    public float ShadowMixingContribution;

    /// <summary>
    /// Disposes each cached matrix and nulls its field so the matching getter rebuilds it on next
    /// use; fields that are already null are skipped, so a second call does nothing.
    /// </summary>
    public void Unload()
    {
        if (rgb != null)
        {
            rgb.Dispose();
            rgb = null;
        }

        if (hsv != null)
        {
            hsv.Dispose();
            hsv = null;
        }

        if (yuv != null)
        {
            yuv.Dispose();
            yuv = null;
        }

        if (simplified != null)
        {
            simplified.Dispose();
            simplified = null;
        }

        if (lightingContributions != null)
        {
            lightingContributions.Dispose();
            lightingContributions = null;
        }
    }
    // Everything below is cached on an as needed basis to not use too much memory

    private Mat hsv;
    public Mat HSV

    {
        get
        {
            if (hsv == null)
            {
                // The HSV matrix has the same size as RGB, so the first HSV access also loads RGB
                // from the texture.
                hsv = new Mat(RGB.size(), CvType.CV_8UC3);
                Imgproc.cvtColor(RGB, hsv, Imgproc.COLOR_RGB2HSV);
            }

            return hsv;
        }
     }


    private Mat rgb;
    public Mat RGB
    {
        get
        {
            if (rgb == null)
            {
                // Texture height gives the rows and width gives the columns, as 8-bit
                // three-channel data; the texture is read only here, so a new editor texture is
                // picked up only after Unload.
                rgb = new Mat(Texture.height, Texture.width, CvType.CV_8UC3);

                // copies texture to mat.
                Utils.texture2DToMat(Texture, rgb);
            }

            return rgb;
        }
    }

    private Mat yuv;
    public Mat YUV
    {
        get
        {
            if (yuv == null)
            {
                yuv = new Mat(RGB.size(), CvType.CV_8UC3);
                Imgproc.cvtColor(RGB, YUV, Imgproc.COLOR_RGB2YUV);
            }

            return yuv;
        }
    }

    private Mat simplified;
    public Mat Simplified
    {
        get
        {
            if (simplified == null)
            {
                // All three arguments are evaluated, so the first access builds RGB, HSV and YUV;
                // the null target lets SimplifySource choose among them by BlurRGB and
                // FloodFillColorSpace.
                simplified = ImageSimplifier.SimplifySource(null, FloodFillBlurSettings, FloodFillBlurStrategy, FloodFillColorSpace, RGB, HSV, YUV);
            }

            return simplified;
        }
    }

    private Mat lightingContributions;
    public Mat LightingContributions
    {
        get
        {
            if(lightingContributions == null)
            {
                // With a null mask and a null blur target, a fresh matrix the size of RGB is
                // allocated and the whole RGB image is copied into it before blurring.
                lightingContributions = ImageSimplifier.SimplifyLightingContributions(null, LightingContributionBlurSettings, LightingContributionBlurStrategy, null, RGB, HSV);
            }
            return lightingContributions;
        }
    }
}
