using UnityEngine;
using OpenCVForUnity;
using IO.Swagger.Model;

public enum BlurStrategy { BlurDownsampleUpSample, DownsampleBlurUpsample, DownsampleUpsampleBlur, DontUseSourceAtAll };
public class ImageSimplifier : MonoBehaviour
{
    /// <summary>
    /// Copies the original into the blur target, blurs and dilates it so colour spreads outward,
    /// then copies the original back on top. Only the dilated spill survives outside the mask. A
    /// null mask copies every pixel.
    /// </summary>
    public static Mat SimplifyLightingContributions(Mat mask, BlurSettings blurSettings, BlurStrategy blurStrategy, Mat blurTarget, Mat originalRGB, Mat originalHSV)
    {
        Profiler P = Singleton<Profiler>.Instance;

        P.LogMethodStart();

        // A null target gets a new Mat the size and type of the RGB image, so the caller receives
        // a Mat separate from the cached source.
        if (blurTarget == null)
        {
            blurTarget = new Mat(originalRGB.size(), originalRGB.type());
        }

        if (mask != null)
        { 
            originalRGB.copyTo(blurTarget, mask);
        }
        else
        {
            originalRGB.copyTo(blurTarget);
        }

        // 2 is the kernel size of this blur
        GaussianBlur(blurTarget, 2);

        // Then dilate the blur
        float kernalScale = blurSettings.KernalSize / 5.0f;

        Mat strucEle = Imgproc.getStructuringElement(Imgproc.MORPH_RECT, new Size(kernalScale, kernalScale));
        Imgproc.morphologyEx(blurTarget, blurTarget, Imgproc.MORPH_DILATE, strucEle, new Point(kernalScale / 2.0f, kernalScale / 2.0f), /*iterations=*/ 10);

        // The second copy restores exact original pixels inside the mask, undoing the blur and
        // dilation there.
        if (mask != null)
        {
            originalRGB.copyTo(blurTarget, mask);
        }
        else
        {
            originalRGB.copyTo(blurTarget);
        }
        
        SimplifySource(blurTarget, blurSettings, blurStrategy, ColorSpace.HSV, originalHSV);

        P.LogMethodEnd();
        return blurTarget;
    }

    /// <summary>
    /// With no target, picks which cached image to clone. BlurRGB wins over the colour space
    /// because the RGB result is converted to that space at the end.
    /// </summary>
    public static Mat SimplifySource(Mat target, BlurSettings blurSettings, BlurStrategy blurStrategy, ColorSpace colorSpace, Mat originalRGB, Mat originalHSV, Mat originalYUV)
    {
        Mat original = target;
        if (target == null)
        {
            //if we dont use a custom image as the mixed result
            if (blurSettings.BlurRGB)
            {
                original = originalRGB;
            }
            else if (colorSpace == ColorSpace.YUV)
            {
                original = originalYUV;
            }
            else //colorSpace == ColorSpace.HSV
            {
                original = originalHSV;
            }
        }
        return SimplifySource(target, blurSettings, blurStrategy, colorSpace, original);
    }

    public static Mat SimplifySource(Mat target, BlurSettings blurSettings, BlurStrategy blurStrategy, ColorSpace colorSpace, Mat original)
    {
        // Nothing to resize or blur, so it returns a clone. The caller always gets a Mat it may
        // dispose without touching the cached original.
        if (blurSettings.KernalSize == 0 && blurSettings.DownscalePercent >= 1.0f && target == null && !blurSettings.BlurRGB)
            return original.clone(); // no blur could have been specified
        
        Profiler P = Singleton<Profiler>.Instance;
        P.LogMethodStart();

        // Blurring works in place, so it clones first to keep the cached original unchanged.
        if(target == null)
        {
            target = original.clone();
        }
        // Have to do some resize best practices (go tiered if you can), so do this madness:
        if (blurSettings.DownscalePercent < 1.0f)
        {
            Mat srcMat = null;
            Mat targetMat = null;
            // Special case for stroke based images, because we cant let blur stray across strokes, so we blur first!
            switch (blurStrategy)
            {
                case BlurStrategy.BlurDownsampleUpSample:
                    // Resize and bilateral filtering replace target with a new Mat, so callers
                    // must use the returned Mat, not the one they passed in.
                    BlurBlurSource(ref target, blurSettings);
                    // For example, 1000x800 at 0.25 becomes 250x200, then is resized back to
                    // 1000x800.
                    DownsizeBlurSource(ref target, srcMat, blurSettings, original);
                    UpsizeBlurSource(ref target, targetMat, blurSettings, original);
                    break;
                case BlurStrategy.DownsampleBlurUpsample:
                    DownsizeBlurSource(ref target, srcMat, blurSettings, original);
                    BlurBlurSource(ref target, blurSettings);
                    UpsizeBlurSource(ref target, targetMat, blurSettings, original);
                    break;
                case BlurStrategy.DownsampleUpsampleBlur:
                    DownsizeBlurSource(ref target, srcMat, blurSettings, original);
                    UpsizeBlurSource(ref target, targetMat, blurSettings, original);
                    BlurBlurSource(ref target, blurSettings);
                    break;
            }
        }
        else
        {
            BlurBlurSource(ref target, blurSettings);
        }

        // The conversion runs after blurring so the blur works on RGB values. It converts in
        // place.
        if (blurSettings.BlurRGB)
        {
            if (colorSpace == ColorSpace.YUV)
            {
                Imgproc.cvtColor(target, target, Imgproc.COLOR_RGB2YUV);
            }
            else 
            {
                Imgproc.cvtColor(target, target, Imgproc.COLOR_RGB2HSV);
            }
        }
        

        P.LogMethodEnd();
        return target;
    }

    // Various methods for downsizing, blurring, processing an image
    protected static Mat GaussianBlur(Mat srcMat, int kernal, bool inPlace = true)
    {
        Profiler P = Singleton<Profiler>.Instance;
        P.LogMethodStart();

        // Gaussian kernels must be odd. An even size is rounded up (2 becomes 3), and 0 stays 0.
        kernal = kernal == 0 ? 0 : kernal % 2 == 0 ? kernal + 1 : kernal;
        Mat target = null;
        if (inPlace)
            target = srcMat;
        else
            target = new Mat(srcMat.rows(), srcMat.cols(), srcMat.type());

        Imgproc.GaussianBlur(srcMat, target, new Size(kernal, kernal), 0);

        P.LogMethodEnd();
        return target;
    }

    //Downsize blurSource to be downsizePercent of its original size if there is a Downscale setting specified
    protected static void DownsizeBlurSource(ref Mat source, Mat target, BlurSettings settings, Mat original)
    {
        if (settings.DownscalePercent >= 1.0f)
            return;
        source = Resize(source, (int)((original.cols() * settings.DownscalePercent)), (int)((original.rows() * settings.DownscalePercent)), target);
    }

    protected static Mat Resize(Mat srcMat, int targetCols, int targetRows, Mat targetMat = null)
    {
        Profiler P = Singleton<Profiler>.Instance;
        P.LogMethodStart();
        if (targetMat == null)
        {
            targetMat = new Mat(targetRows, targetCols, srcMat.type());
        }

        // INTER_AREA for shrinking and cubic for enlarging. Only the column count decides.
        int iResizeInterpolation = targetCols < srcMat.cols() ? Imgproc.INTER_AREA : Imgproc.INTER_CUBIC;
        // some say when downscaling, you MUST tier to new size, otherwise artifacts
        Imgproc.resize(srcMat, targetMat, targetMat.size(), 0, 0, iResizeInterpolation);

        P.LogMethodEnd();
        return targetMat;
    }

    protected static void UpsizeBlurSource(ref Mat source, Mat target, BlurSettings settings, Mat original)
    {
        if (settings.DownscalePercent >= 1.0f)
            return;
        source = Resize(source, original.cols(), original.rows(), target);
    }

    /// <summary>
    /// Blur the blursource if there is a kernal setting specified
    /// </summary>
    protected static void BlurBlurSource(ref Mat target, BlurSettings settings)
    {
        // Zero or negative size skips all blurring, so a zero kernel never reaches GaussianBlur
        // from here.
        if (settings.KernalSize <= 0)
            return;

        Profiler P = Singleton<Profiler>.Instance;
        P.LogMethodStart();

        // OpenCV's bilateral filter does not work in place, so BilateralFilter writes to a new
        // Mat.
        if (settings.IsBilateral)
        {
            target = BilateralFilter(target, settings.BilateralDistance, settings.SigmaColor, settings.SigmaDistance);
        }
        else
        {
            // NumReps of 0 or less leaves the image unblurred.
            for (int i = 0; i < settings.NumReps; ++i)
                target = GaussianBlur(target, settings.KernalSize, /* inPlace = */ true);
        }

        P.LogMethodEnd();
    }

    /// <summary>
    ///  Run this on an image to make it more "PAINTY":
    ///  remove small details while perserving edges
    /// </summary>
    /// <param name="srcMat">To Be Painted</param>
    /// <param name="dist">Recommended between 9 and 50</param>
    ///<param name="sigmaColor">Recommended == d, how much pixels affect eachother (based on value difference)</param>
    ///<param name="sigmaSpace">Recommended from 10 to 150</param>
    /// <returns>BilateralFilteredMat</returns>
    protected static Mat BilateralFilter(Mat srcMat, int dist, double sigmaColor, double sigmaSpace)
    {
        Profiler P = Singleton<Profiler>.Instance;
        P.LogMethodStart();

        Mat target = new Mat(srcMat.rows(), srcMat.cols(), srcMat.type());
        Imgproc.bilateralFilter(srcMat, target, dist, sigmaColor, sigmaSpace);

        P.LogMethodEnd();
        return target;
    }

    protected static Mat Resize(Mat srcMat, float percent, Mat targetMat = null)
    {
        Profiler P = Singleton<Profiler>.Instance;
        P.LogMethodStart();
        if (targetMat == null)
        {
            targetMat = new Mat();
        }
        int iResizeInterpolation = percent < 1.0f ? Imgproc.INTER_AREA : Imgproc.INTER_CUBIC;
        // some say when downscaling, you MUST tier to new size, otherwise artifacts
        Imgproc.resize(srcMat, targetMat, new Size(), percent, percent, iResizeInterpolation);

        P.LogMethodEnd();
        return targetMat;
    }
}
