/*
 * Keeps one fragment of an input image, marked by a fragment mask, together with a single-channel
 * flood-fill mask that user strokes and polygons edit. The output image is the input RGB inside
 * the fragment, with BlendedFragmentRGB copied over it wherever the smoothed fill mask is nonzero.
 * Incoming strokes pass through a filter chain. Add strokes flood-fill from their surviving
 * points, subtract strokes draw thick zero lines, and both results are clipped to the fragment.
 * Each edit records a mask snapshot in a state sequence used for undo and redo. Smoothed and
 * transparent variants are derived lazily, with dirty flags. Assigning FragmentSurface loads any
 * saved mask and clears FragmentReady until loading finishes.
 */
using UnityEngine;
using OpenCVForUnity;
using System.Collections;
using System.Collections.Generic;
using IO.Swagger.Model;

public class ImageFragmentPainter : ScriptableObject, StateSequenceManager<MatState>
{
    public const int OFF_LIMITS_MASK_COLOR = 100;

    /// <summary>
    /// Raised by ReRenderFragment after the output is rebuilt. Being static, one subscriber hears
    /// from every painter instance.
    /// </summary>
    public delegate void ImageFragmentRendered(ImageFragmentPainter imageFragmentPainter);
    public static ImageFragmentRendered OnImageFragmentRendered;

    public PaintingInputImage InputImage;

    /// <summary>
    /// Single-channel scratch Mat shared by all instances. Callers copy a full mask into it before
    /// use, because a reused Mat keeps whatever the last user left in it.
    /// </summary>
    protected static Mat sharedReuseableTempMaskMat;

    /// <summary>
    /// Snapshots of the flood-fill mask. Its First node is the baseline that
    /// ResetFloodFillToLastSave returns to.
    /// </summary>
    private StateSequence<MatState> floodFillMaskSequence;
    private StateSequence<MatState> FloodFillMaskSequence
    {
        get
        {
            if (floodFillMaskSequence == null)
            {
                floodFillMaskSequence = new StateSequence<MatState>();
            }

            return floodFillMaskSequence;
        }
    }

    /// <summary>
    /// Returns the shared scratch Mat with h rows and w columns. A size change disposes it and
    /// allocates zeros: after 640x480, another 640x480 request reuses the same Mat, while 800x600
    /// replaces it. Any reference held from an earlier call may therefore already be disposed.
    /// </summary>
    protected static Mat GetReuseableTempMaskMat(int w, int h)
    {
        if (sharedReuseableTempMaskMat == null || sharedReuseableTempMaskMat.cols() != w || sharedReuseableTempMaskMat.rows() != h)
        {
            DestroyReuseableTempMaskMat();
            sharedReuseableTempMaskMat = Mat.zeros(h, w, CvType.CV_8UC1);
        }
        return sharedReuseableTempMaskMat;
    }

    /// <summary>
    /// Static, so calling it from one instance's Unload frees the scratch for every instance; the
    /// next GetReuseableTempMaskMat call allocates it again.
    /// </summary>
    public static void DestroyReuseableTempMaskMat()
    {
        if (sharedReuseableTempMaskMat != null)
        {
            sharedReuseableTempMaskMat.Dispose();
            sharedReuseableTempMaskMat = null;
        }
    }

    /// <summary>
    /// Set once a mask texture loads from disk. SaveFloodFillMask then writes even an all-zero
    /// mask, so clearing a stored fill overwrites the saved file.
    /// </summary>
    private bool haveDiskMask;

    /// <summary>
    /// Lazily built copies of the input restricted to the fragment. BlendedFragmentRGB is supplied
    /// from outside and is overlaid where the smoothed fill mask is nonzero.
    /// </summary>
    private Mat fragmentOutputHSV;
    private Mat fragmentOutputRGB;
    public Mat BlendedFragmentRGB;

    private Mat fragmentMask;
    private Mat transparentFragmentMask;
    protected Mat transparentFloodFillMask;
    protected Mat semiTransparentFloodFillPreviewMask;
    protected Mat transparentFloodFillPreviewMask;
    private Mat inverseFragmentMask;
    protected Mat inverseFloodFillMask;
    protected Mat inverseFloodFillPreviewMask;

    public FloodFillSettings FillSettings;

    /// <summary>
    /// Mean of InputImage.Simplified under the smoothed fill of the first accepted stroke. The
    /// property setter also hands it to the YUV stroke filter.
    /// </summary>
    private double[] averageYUVOfInitialStroke;

    private List<PaintStroke> strokes;

    /// <summary>
    /// Built in OnEnable as surface-mask filter first, then YUV filter. The flood-fill mask filter
    /// is kept apart and only answers point queries.
    /// </summary>
    private List<StrokeFilter> strokeFilters;
    private MaskBasedStrokeFilter surfaceMaskBasedStrokeFilter;
    private MaskBasedStrokeFilter floodFillMaskBasedStrokeFilter;
    private YUVBasedStrokeFilter yuvBasedStrokeFilter;

    /// <summary>
    /// Starts true. Assigning FragmentSurface sets it false, and it returns to true either
    /// synchronously, when there is no cached mask, or in the texture load callback.
    /// </summary>
    private bool fragmentReady = true;
    public bool FragmentReady
    {

        get { return fragmentReady; }
    }

    private Mat floodFillMask;
    private Mat floodFillPreviewMask;
    private Mat smoothFloodFillMask;
    /// <summary>
    /// A dirty flag means the smoothed copy must be re-copied from the raw mask and smoothed again
    /// on its next read.
    /// </summary>
    private bool smoothFloodFillMaskDirty = true;
    private Mat smoothFloodFillPreviewMask;
    private bool smoothFloodFillPreviewMaskDirty = true;

    private Surface fragmentSurface;

    public void ResetFloodFillCache()
    {
        FragmentSurface.DeleteFloodFillCache();
    }

    /// <summary>
    /// Disposes the smoothed caches, which the getters then re-clone and re-smooth on their next
    /// read. It restores the earliest recorded snapshot, or drops the mask so FloodFillMask
    /// recreates it as zeros.
    /// </summary>
    public void ResetFloodFillToLastSave()
    {
        if (smoothFloodFillMask != null)
        {
            smoothFloodFillMask.Dispose();
            smoothFloodFillMask = null;
        }

        if (smoothFloodFillPreviewMask != null)
        {
            smoothFloodFillPreviewMask.Dispose();
            smoothFloodFillPreviewMask = null;
        }

        if (FloodFillMaskSequence.First != null)
        {
            var matState = FloodFillMaskSequence.First.Value.MatForState;
            RestoreFloodFillMask(matState);
        }
        else
        {
            if (floodFillMask != null)
            {
                floodFillMask.Dispose();
            }

            floodFillMask = null;
        }
    }

    /// <summary>
    /// With no cache id there is nothing to load. In that case the current mask, which may still be
    /// null, is recorded as the first state and the fragment is ready at once. Otherwise the load
    /// finishes in OnTextureLoadComplete.
    /// </summary>
    private void LoadFloodFillMask()
    {
        if(FragmentSurface.GetSurfaceFillMaskCacheId() == null)
        {
            fragmentReady = true;
            RecordFloodFillState();
            return;
        }

        TextureExtensions.LoadTexture(FragmentSurface.GetMaskTextureFilename(), OnTextureLoadComplete);
    }

    /// <summary>
    /// Writes only when the mask has some set pixels or a disk mask already existed. An untouched
    /// blank fill therefore creates no file, while an emptied one still replaces the old file. The
    /// single-channel mask goes through an ARGB32 texture, which is destroyed after saving.
    /// </summary>
    public void SaveFloodFillMask()
    {
        if(FragmentSurface.GetSurfaceFillMaskCacheId() == null)
        {
            return;
        }

        if (floodFillMask != null)
        {
            Singleton<Profiler>.Instance.LogMethodStart();

            int nonZeroPixels = Core.countNonZero(floodFillMask);

            if (nonZeroPixels > 0 || haveDiskMask)
            {
                Texture2D texture = new Texture2D(floodFillMask.cols(), floodFillMask.rows(), TextureFormat.ARGB32, false);
                Utils.matToTexture2D(floodFillMask, texture);
                texture.Save(FragmentSurface.GetMaskTextureFilename());

                DestroyObject(texture);
            }

            Singleton<Profiler>.Instance.LogMethodEnd();
        }
    }

    /// <summary>
    /// Reuses the existing mask after zeroing it, or allocates zeros at the texture size, then
    /// fills it from the texture and marks both smoothed caches dirty. A null texture leaves the
    /// mask untouched. Either way a state is recorded before FragmentReady turns true.
    /// </summary>
    private void OnTextureLoadComplete(Texture2D loadedTexture)
    {
        if (loadedTexture != null)
        {
            if (floodFillMask != null)
            {
                floodFillMask.setTo(Scalar.all(0));
            }
            else
            {
                floodFillMask = Mat.zeros(loadedTexture.height, loadedTexture.width, CvType.CV_8UC1);
            }

            Utils.texture2DToMat(loadedTexture, floodFillMask);

            DestroyObject(loadedTexture);

            ClearSmoothFloodFillMask();
            ClearSmoothFloodFillPreviewMask();

            haveDiskMask = true;
        }
        else
        {
            haveDiskMask = false;
        }

        RecordFloodFillState();
        fragmentReady = true;
    }

    /// <summary>
    /// Frees the primary masks and every derived mask, plus the static scratch Mat that other
    /// instances may also be using.
    /// </summary>
    public void Unload()
    {
        if (floodFillMask != null)
        {
            floodFillMask.Dispose();
            floodFillMask = null;
        }

        if (fragmentMask != null)
        {
            fragmentMask.Dispose();
            fragmentMask = null;
        }

        if (inverseFragmentMask != null)
        {
            inverseFragmentMask.Dispose();
            inverseFragmentMask = null;
        }

        UnloadDerivedMasks();

        DestroyReuseableTempMaskMat();
    }

    /// <summary>
    /// Disposes everything that can be rebuilt from the raw masks and the input image. The preview
    /// mask is included, so its next read copies the current FloodFillMask. The final calls mark
    /// the smoothed masks dirty.
    /// </summary>
    public void UnloadDerivedMasks()
    {
        if (transparentFloodFillMask != null)
        {
            transparentFloodFillMask.Dispose();
            transparentFloodFillMask = null;
        }

        if (inverseFloodFillMask != null)
        {
            inverseFloodFillMask.Dispose();
            inverseFloodFillMask = null;
        }

        if (floodFillPreviewMask != null)
        {
            floodFillPreviewMask.Dispose();
            floodFillPreviewMask = null;
        }

        if (inverseFloodFillPreviewMask != null)
        {
            inverseFloodFillPreviewMask.Dispose();
            inverseFloodFillPreviewMask = null;
        }

        if (semiTransparentFloodFillPreviewMask != null)
        {
            semiTransparentFloodFillPreviewMask.Dispose();
            semiTransparentFloodFillPreviewMask = null;
        }

        if (transparentFloodFillPreviewMask != null)
        {
            transparentFloodFillPreviewMask.Dispose();
            transparentFloodFillPreviewMask = null;
        }

        if (averageYUVOfInitialStroke != null)
        {
            averageYUVOfInitialStroke = null;
        }

        if (fragmentOutputHSV != null)
        {
            fragmentOutputHSV.Dispose();
            fragmentOutputHSV = null;
        }

        if (fragmentOutputRGB != null)
        {
            fragmentOutputRGB.Dispose();
            fragmentOutputRGB = null;
        }

        if (smoothFloodFillMask != null)
        {
            smoothFloodFillMask.Dispose();
            smoothFloodFillMask = null;
        }

        if (smoothFloodFillPreviewMask != null)
        {
            smoothFloodFillPreviewMask.Dispose();
            smoothFloodFillPreviewMask = null;
        }

        ClearSmoothFloodFillMask();
        ClearSmoothFloodFillPreviewMask();
    }

    /// <summary>
    /// Unity calls this when the ScriptableObject is created or loaded. The list order fixes the
    /// order AddStroke applies the filters.
    /// </summary>
    void OnEnable()
    {
        surfaceMaskBasedStrokeFilter = new MaskBasedStrokeFilter();
        yuvBasedStrokeFilter = new YUVBasedStrokeFilter();
        strokeFilters = new List<StrokeFilter>();
        strokeFilters.Add(surfaceMaskBasedStrokeFilter);
        strokeFilters.Add(yuvBasedStrokeFilter);
    }

    void OnDisable()
    {
   
    }

    /// <summary>
    /// Copies only pixels inside FragmentMask; FragmentOutputRGB is built on first use.
    /// </summary>
    public void ApplyFragmentToMat(Mat rgbTargetMat)
    {
        Singleton<Profiler>.Instance.LogMethodStart();
        FragmentOutputRGB.copyTo(rgbTargetMat, FragmentMask);
        Singleton<Profiler>.Instance.LogMethodEnd();
    }

    /// <summary>
    /// THRESH_BINARY_INV gives 255 wherever mask is 128 or less, and those pixels are zeroed
    /// directly in the caller's inputRGB. For example, a mask value of 100 blacks the pixel out,
    /// while 200 keeps it.
    /// </summary>
    Texture2D CreateMaskedTexture(Mat inputRGB, Mat mask)
    {
        Singleton<Profiler>.Instance.LogMethodStart();

        Mat binaryMask = new Mat(mask.rows(), mask.cols(), mask.type());
        Imgproc.threshold(mask, binaryMask, 128, 255, Imgproc.THRESH_BINARY_INV);

        inputRGB.setTo(Scalar.all(0), binaryMask);

        Texture2D maskedTexture = new Texture2D(inputRGB.cols(), inputRGB.rows());
        Utils.matToTexture2D(inputRGB, maskedTexture);

        Singleton<Profiler>.Instance.LogMethodEnd();
        return maskedTexture;
    }

    /// <summary>
    /// Built once from the HSV input. The new Mat is not initialized, and only pixels inside
    /// FragmentMask are written here.
    /// </summary>
    public Mat FragmentOutputHSV
    {
        get
        {
            if (fragmentOutputHSV == null)
            {
                Singleton<Profiler>.Instance.LogMethodStart();

                fragmentOutputHSV = new Mat(InputImage.HSV.size(), InputImage.HSV.type());
                InputImage.HSV.copyTo(fragmentOutputHSV, FragmentMask);

                Singleton<Profiler>.Instance.LogMethodEnd();
            }

            return fragmentOutputHSV; }
    }

    /// <summary>
    /// Built once. RenderFragmentOutput later rewrites its fragment pixels on every render.
    /// </summary>
    public Mat FragmentOutputRGB
    {
        get
        {
            if (fragmentOutputRGB == null)

            {
                Singleton<Profiler>.Instance.LogMethodStart();

                fragmentOutputRGB = new Mat(InputImage.RGB.size(), InputImage.RGB.type());
                InputImage.RGB.copyTo(fragmentOutputRGB, FragmentMask);

                Singleton<Profiler>.Instance.LogMethodEnd();
            }

            return fragmentOutputRGB; }
    }

    /// <summary>
    /// Stores the caller's Mat by reference and points the surface stroke filter at the same
    /// object. It then drops the cached inverse so InverseFragmentMask is recomputed from the new
    /// mask.
    /// </summary>
    public Mat FragmentMask
    {
        get
        {
            return fragmentMask;
        }
        set
        {
            fragmentMask = value;
            surfaceMaskBasedStrokeFilter.Mask = fragmentMask;

            if (inverseFragmentMask != null)
            {
                inverseFragmentMask.Dispose();
                inverseFragmentMask = null;
            }
        }
    }

    /// <summary>
    /// Cached after first use. GRAY2BGRA copies the gray value into the colour channels with alpha
    /// at 255, so fragment pixels of 255 become opaque white. Pixels outside the fragment are
    /// zeroed in every channel, alpha included.
    /// </summary>
    public Mat TransparentFragmentMask
    {
        get
        {
            if (transparentFragmentMask == null)
            {
                Singleton<Profiler>.Instance.LogMethodStart();

                transparentFragmentMask = FragmentMask.clone();
                Imgproc.cvtColor(transparentFragmentMask, transparentFragmentMask, Imgproc.COLOR_GRAY2BGRA);
                transparentFragmentMask.setTo(Scalar.all(0), InverseFragmentMask);

                Singleton<Profiler>.Instance.LogMethodEnd();
            }

            return transparentFragmentMask;
        }
    }

    /// <summary>
    /// Recomputed on every read, unlike the fragment version. copyTo turns the buffer back into a
    /// single-channel Mat before cvtColor expands it again to four channels. Smoothed values of 128
    /// or less become fully transparent, so an edge value of 100 vanishes while 200 stays.
    /// </summary>
    public virtual Mat TransparentFloodFillMask
    {
        get
        {
            Singleton<Profiler>.Instance.LogMethodStart();

            if (transparentFloodFillMask != null)
            {
                SmoothFloodFillMask.copyTo(transparentFloodFillMask);
            }
            else
            {
                transparentFloodFillMask = SmoothFloodFillMask.clone();
            }

            Imgproc.cvtColor(transparentFloodFillMask, transparentFloodFillMask, Imgproc.COLOR_GRAY2BGRA);
            transparentFloodFillMask.setTo(Scalar.all(0), InverseFloodFillMask);

            Singleton<Profiler>.Instance.LogMethodEnd();

            return transparentFloodFillMask;
        }
    }

    /// <summary>
    /// The four-channel buffer is allocated once at the smoothed preview size and repainted on
    /// every read, with the interior at alpha 128.
    /// </summary>
    public virtual Mat SemiTransparentFloodFillPreviewMask
    {
        get
        {
            Singleton<Profiler>.Instance.LogMethodStart();

            if (semiTransparentFloodFillPreviewMask == null)
            {
                Singleton<Profiler>.Instance.LogMethodStart("newMat");
                semiTransparentFloodFillPreviewMask = new Mat(SmoothFloodFillPreviewMask.size(), CvType.CV_8UC4);
                Singleton<Profiler>.Instance.LogMethodEnd("newMat");
            }

            GeneratePreviewMask(semiTransparentFloodFillPreviewMask, 128);

            Singleton<Profiler>.Instance.LogMethodEnd();

            return semiTransparentFloodFillPreviewMask;
        }
    }

    /// <summary>
    /// Clears the target and paints every nonzero pixel of the smoothed preview in the outline
    /// colour at alpha 255. It then erodes the scratch copy with a 5x5 ellipse, which pulls the
    /// area in by about two pixels. The eroded interior is repainted white with the given alpha,
    /// leaving a coloured rim around it. With alpha 0 only the rim is visible. The border value's
    /// first component, 0, applies to this single-channel Mat, so fills that touch the image edge
    /// also get a rim there. The shared scratch Mat is overwritten.
    /// </summary>
    public void GeneratePreviewMask(Mat fillPreviewMask, double alpha)
    {
        Singleton<Profiler>.Instance.LogMethodStart();

        fillPreviewMask.setTo(Scalar.all(0));

        Singleton<Profiler>.Instance.LogMethodStart("SmoothFloodFillPreviewMask");
        Mat tempMat = GetReuseableTempMaskMat(SmoothFloodFillPreviewMask.cols(), SmoothFloodFillPreviewMask.rows());
        SmoothFloodFillPreviewMask.copyTo(tempMat);
        Singleton<Profiler>.Instance.LogMethodEnd("SmoothFloodFillPreviewMask");

        fillPreviewMask.setTo(new Scalar(79, 227, 194, 255), tempMat);

        int erosion_type = Imgproc.MORPH_ELLIPSE;
        Singleton<Profiler>.Instance.LogMethodStart("getStructuringElement");
        Mat element = Imgproc.getStructuringElement(erosion_type, new Size(5, 5));
        Singleton<Profiler>.Instance.LogMethodEnd("getStructuringElement");

        Singleton<Profiler>.Instance.LogMethodStart("erode");
        Imgproc.erode(tempMat, tempMat, element, new Point(-1, -1), 1, Core.BORDER_CONSTANT, new Scalar(0, 0, 0, 255));
        Singleton<Profiler>.Instance.LogMethodEnd("erode");

        fillPreviewMask.setTo(new Scalar(255, 255, 255, alpha), tempMat);

        Singleton<Profiler>.Instance.LogMethodEnd();
    }

    /// <summary>
    /// Same as the semi-transparent preview, but alpha 0 leaves only the outline rim visible.
    /// </summary>
    public virtual Mat TransparentFloodFillPreviewMask
    {
        get
        {
            Singleton<Profiler>.Instance.LogMethodStart();

            if (transparentFloodFillPreviewMask == null)
            {
                Singleton<Profiler>.Instance.LogMethodStart("newMat");
                transparentFloodFillPreviewMask = new Mat(SmoothFloodFillPreviewMask.size(), CvType.CV_8UC4);
                Singleton<Profiler>.Instance.LogMethodEnd("newMat");
            }

            GeneratePreviewMask(transparentFloodFillPreviewMask, 0);

            Singleton<Profiler>.Instance.LogMethodEnd();

            return transparentFloodFillPreviewMask;
        }
    }

    /// <summary>
    /// Cached until FragmentMask is reassigned. It is 255 where the fragment mask is 128 or less
    /// and is used to clip edits to the fragment.
    /// </summary>
    public Mat InverseFragmentMask
    {
        get
        {
            if (inverseFragmentMask == null)
            {
                inverseFragmentMask = new Mat(FragmentMask.rows(), FragmentMask.cols(), FragmentMask.type());
                Imgproc.threshold(FragmentMask, inverseFragmentMask, 128, 255, Imgproc.THRESH_BINARY_INV);
            }

            return inverseFragmentMask;
        }
    }

    /// <summary>
    /// Rebuilt on every read so it follows the latest smoothed mask.
    /// </summary>
    Mat InverseFloodFillMask
    {
        get
        {
            if (inverseFloodFillMask != null)
            {
                inverseFloodFillMask.setTo(Scalar.all(0));
            }
            else
            {
                inverseFloodFillMask = new Mat(SmoothFloodFillMask.rows(), SmoothFloodFillMask.cols(), SmoothFloodFillMask.type());
            }


            Imgproc.threshold(SmoothFloodFillMask, inverseFloodFillMask, 128, 255, Imgproc.THRESH_BINARY_INV);

            return inverseFloodFillMask;
        }
    }

    Mat InverseFloodFillPreviewMask
    {
        get
        {
            if (inverseFloodFillPreviewMask != null)
            {
                inverseFloodFillPreviewMask.setTo(Scalar.all(0));
            }
            else
            {
                inverseFloodFillPreviewMask = new Mat(SmoothFloodFillPreviewMask.rows(), SmoothFloodFillPreviewMask.cols(), SmoothFloodFillPreviewMask.type());
            }

            Imgproc.threshold(SmoothFloodFillPreviewMask, inverseFloodFillPreviewMask, 128, 255, Imgproc.THRESH_BINARY_INV);

            return inverseFloodFillPreviewMask;
        }
    }

    /// <summary>
    /// The setter shares the same array with the YUV filter, so strokes after the first are
    /// filtered against it.
    /// </summary>
    double[] AverageYUVOfInitialStroke
    {
        get { return averageYUVOfInitialStroke; }
        set
        {
            averageYUVOfInitialStroke = value;
            yuvBasedStrokeFilter.AverageYUVFilter = averageYUVOfInitialStroke;
        }
    }

    /// <summary>
    /// Holds accepted strokes only. AddStroke appends before the fill runs, so a count of 1 inside
    /// CreateFloodFillForStroke identifies the first accepted stroke.
    /// </summary>
    List<PaintStroke> Strokes
    {
        get
        {
            if (strokes == null)
            {
                strokes = new List<PaintStroke>();
            }
            return strokes;
        }
    }

    /// <summary>
    /// Re-points the filter at FloodFillMask on every read. The mask Mat can be replaced after a
    /// restore or a reset, so the filter must be kept in step.
    /// </summary>
    MaskBasedStrokeFilter FloodFillMaskBasedStrokeFilter
    {
        get
        {
            if (floodFillMaskBasedStrokeFilter == null)
            {
                floodFillMaskBasedStrokeFilter = new MaskBasedStrokeFilter();
            }
            floodFillMaskBasedStrokeFilter.Mask = FloodFillMask;
            return floodFillMaskBasedStrokeFilter;
        }
    }

    /// <summary>
    /// When null, it is created as zeros at the input RGB size. The smoothed caches are marked
    /// dirty so they are not served from an older mask.
    /// </summary>
    public virtual Mat FloodFillMask
    {
        get 
        {
            if (floodFillMask == null)
            {
                floodFillMask = Mat.zeros(InputImage.RGB.size(), CvType.CV_8UC1);

                ClearSmoothFloodFillMask();
                ClearSmoothFloodFillPreviewMask();
            }
            return floodFillMask; 
        }
    }

    /// <summary>
    /// Copies FloodFillMask only when created. Later fill edits reach the preview only after it is
    /// disposed, as ApplyPolyToMaskIfApplicable and UnloadDerivedMasks do.
    /// </summary>
    public virtual Mat FloodFillPreviewMask
    {
        get
        {
            if (floodFillPreviewMask == null)
            {
                floodFillPreviewMask = Mat.zeros(InputImage.RGB.size(), CvType.CV_8UC1);
                FloodFillMask.copyTo(floodFillPreviewMask);
            }
            return floodFillPreviewMask;
        }
    }

    /// <summary>
    /// A missing cache is cloned and flagged dirty, and an existing dirty cache is refreshed from
    /// the raw mask. Either way it is then smoothed in place and the flag cleared. A clean cache is
    /// returned as is, so any code that edits the raw mask must call ClearSmoothFloodFillMask or
    /// readers get a stale result.
    /// </summary>
    public Mat SmoothFloodFillMask
    {
        get
        {
            Singleton<Profiler>.Instance.LogMethodStart();

            if (smoothFloodFillMask == null)
            {
                Singleton<Profiler>.Instance.LogMethodStart("Clone");
                smoothFloodFillMask = FloodFillMask.clone();
                Singleton<Profiler>.Instance.LogMethodEnd("Clone");

                smoothFloodFillMaskDirty = true;
            }
            else if (smoothFloodFillMaskDirty)
            {
                Singleton<Profiler>.Instance.LogMethodStart("CopyTo");
                FloodFillMask.copyTo(smoothFloodFillMask);
                Singleton<Profiler>.Instance.LogMethodEnd("CopyTo");
            }

            if (smoothFloodFillMaskDirty)
            {
                Singleton<Profiler>.Instance.LogMethodStart("Smooth");

                var floodFiller = new FloodFiller();
                floodFiller.ApplySmoothing(smoothFloodFillMask);
                
                Singleton<Profiler>.Instance.LogMethodEnd("Smooth");
            }

            Singleton<Profiler>.Instance.LogMethodEnd();

            smoothFloodFillMaskDirty = false;

            return smoothFloodFillMask;
        }
    }

    /// <summary>
    /// Same caching rules as SmoothFloodFillMask, but sourced from FloodFillPreviewMask.
    /// </summary>
    public Mat SmoothFloodFillPreviewMask
    {
        get
        {
            Singleton<Profiler>.Instance.LogMethodStart();

            if (smoothFloodFillPreviewMask == null)
            {
                Singleton<Profiler>.Instance.LogMethodStart("Clone");
                smoothFloodFillPreviewMask = FloodFillPreviewMask.clone();
                Singleton<Profiler>.Instance.LogMethodEnd("Clone");

                smoothFloodFillPreviewMaskDirty = true;
            }
            else if (smoothFloodFillPreviewMaskDirty)
            {
                Singleton<Profiler>.Instance.LogMethodStart("CopyTo");
                FloodFillPreviewMask.copyTo(smoothFloodFillPreviewMask);
                Singleton<Profiler>.Instance.LogMethodEnd("CopyTo");
            }

            if (smoothFloodFillPreviewMaskDirty)
            {
                Singleton<Profiler>.Instance.LogMethodStart("Smooth");

                var floodFiller = new FloodFiller();
                floodFiller.ApplySmoothing(smoothFloodFillPreviewMask);

                Singleton<Profiler>.Instance.LogMethodEnd("Smooth");
            }

            Singleton<Profiler>.Instance.LogMethodEnd();

            smoothFloodFillPreviewMaskDirty = false;

            return smoothFloodFillPreviewMask;
        }
    }

    /// <summary>
    /// The existing fill mask is kept; a successfully loaded texture overwrites it later.
    /// </summary>
    public Surface FragmentSurface 
    {   
        get { return fragmentSurface; }
        set
        {
            fragmentReady = false;
            fragmentSurface = value;
            LoadFloodFillMask();
        }
    }

    /// <summary>
    /// Only raises the flag; the smoothed Mat is reused, not freed.
    /// </summary>
    void ClearSmoothFloodFillMask()
    {
        smoothFloodFillMaskDirty = true;
    }

    void ClearSmoothFloodFillPreviewMask()
    {
        smoothFloodFillPreviewMaskDirty = true;
    }

    /// <summary>
    /// Only the first point is tested against the fragment filter, and an empty stroke is never
    /// applicable.
    /// </summary>
    public bool StrokeIsApplicable(PaintStroke stroke)
    {
        return stroke.AllPoints.Count > 0 && PointIsApplicableToFragment(stroke.AllPoints[0]);
    }

    public void RemoveState(LinkedListNode<MatState> state)
    {
        FloodFillMaskSequence.Remove(state);
    }

    /// <summary>
    /// Snapshots the raw field, not the property, so it can record a null mask before one exists.
    /// The snapshot is inserted as a new node in the sequence.
    /// </summary>
    MatState RecordFloodFillState()
    {
        MatState matState = MatState.Create(floodFillMask);

        LinkedListNode<MatState> matStateNode = new LinkedListNode<MatState>(matState);
        FloodFillMaskSequence.Insert(matStateNode);

        return matState;
    }

    public LinkedListNode<MatState> CurrentState
    {
        get
        {
            return FloodFillMaskSequence.CurrentState;
        }
    }

    /// <summary>
    /// Being an iterator, none of this runs until the caller enumerates it, for example through
    /// StartCoroutine. It finishes on the first step. A null state or value drops the mask so the
    /// next read yields a blank one. Both smoothed masks are then marked dirty.
    /// </summary>
    public IEnumerator RestoreState(LinkedListNode<MatState> state)
    {
        if (state != null && state.Value != null)
        {
            RestoreFloodFillMask(state.Value.MatForState);
        }
        else
        {
            RestoreFloodFillMask(null);
        }

        FloodFillMaskSequence.CurrentState = state;

        ClearSmoothFloodFillMask();
        ClearSmoothFloodFillPreviewMask();

        yield break;
    }

    public bool PointIsApplicableToFragment(Point point)
    {
        return surfaceMaskBasedStrokeFilter.ValidatePoint(point);
    }

    public bool PointIsApplicableToFloodFill(Point point)
    {
        return FloodFillMaskBasedStrokeFilter.ValidatePoint(point);
    }

    /// <summary>
    /// Adding fills the polygon on a scratch copy and copies back only inside FragmentMask, so
    /// additions stay within the fragment. Erasing writes zeros directly and needs no clipping. The
    /// nonzero count can only rise when adding and only fall when erasing, so an unchanged count
    /// means no pixel changed between zero and nonzero. An erase over empty area therefore returns
    /// false and records no state.
    /// </summary>
    public bool ApplyPolyToMaskIfApplicable(List<MatOfPoint> poly, bool addToMask = false)
    {
        Singleton<Profiler>.Instance.LogMethodStart();
        int beforeZero = Core.countNonZero(FloodFillMask);

        Singleton<SurfacePaintingDebugger>.Instance.AddState(FloodFillMask, "floodTarget before poly");

        Scalar color;
        if (addToMask)
        {
            color = Scalar.all(255);
            Mat tempMat = GetReuseableTempMaskMat(FloodFillMask.cols(), FloodFillMask.rows());
            FloodFillMask.copyTo(tempMat);
            Imgproc.fillPoly(tempMat, poly, color);
            tempMat.copyTo(FloodFillMask, FragmentMask);
        }
        else
        {
            color = Scalar.all(0);
            Imgproc.fillPoly(FloodFillMask, poly, color);
        }

        int afterZero = Core.countNonZero(FloodFillMask);

        if (beforeZero != afterZero)
        {
            ClearSmoothFloodFillMask();
            ClearSmoothFloodFillPreviewMask();

            Singleton<SurfacePaintingDebugger>.Instance.AddState(SmoothFloodFillMask, "floodTarget After poly");
            ReRenderFragment();
            Singleton<Profiler>.Instance.LogMethodEnd();

            if(floodFillPreviewMask != null)
            {
                floodFillPreviewMask.Dispose();
                floodFillPreviewMask = null;
            }

            RecordFloodFillState();

            return true;
        }
        Singleton<Profiler>.Instance.LogMethodEnd();
        return false;
    }

    /// <summary>
    /// Same dispatch as HandleStroke without re-rendering. The subtract branch may pass the
    /// caller's stroke because erasing reads AllPoints, which the added copy shares.
    /// </summary>
    public void LoadStroke(PaintStroke stroke)
    {
        PaintStroke addedStroke = AddStroke(stroke);

        if (addedStroke != null)
        {
            switch (addedStroke.TypeOfStroke)
            {
                case PaintStroke.StrokeType.Add:
                    CreateFloodFillForStroke(addedStroke);
                    break;
                case PaintStroke.StrokeType.Subtract:
                    CreateEraseForStroke(stroke);
                    break;
            }
            
        }
    }

    /// <summary>
    /// If the mask is null, the FloodFillMask getter flags the smoothed masks itself, so they are
    /// only flagged here for an existing mask. The fill writes into the raw mask, which is then
    /// clipped to the fragment. CalculateAverageYUV re-smooths the dirty mask before sampling.
    /// </summary>
    void CreateFloodFillForStroke(PaintStroke stroke)
    {
        Singleton<Profiler>.Instance.LogMethodStart();

        if (floodFillMask != null)
        {
            ClearSmoothFloodFillMask();
            ClearSmoothFloodFillPreviewMask();
        }

        FloodFiller filler = new FloodFiller();
        filler.FloodFill(InputImage.Simplified, InputImage.StrokeFloodFillSettings, stroke.ValidPoints, FloodFillMask, true);

        FloodFillMask.setTo(Scalar.all(0), InverseFragmentMask);

        if (Strokes.Count == 1)
        {
            CalculateAverageYUV();
        }

        RecordFloodFillState();

        Singleton<Profiler>.Instance.LogMethodEnd();
    }

    /// <summary>
    /// Draws 11-pixel-wide zero lines between consecutive raw points. A one-point stroke draws
    /// nothing but still records a state.
    /// </summary>
    void CreateEraseForStroke(PaintStroke stroke)
    {
        Singleton<Profiler>.Instance.LogMethodStart();

        if (floodFillMask != null)
        {
            ClearSmoothFloodFillMask();
            ClearSmoothFloodFillPreviewMask();
        }

        for (int i = 0; i < stroke.AllPoints.Count-1; i++)
        {
            Imgproc.line(FloodFillMask, stroke.AllPoints[i], stroke.AllPoints[i + 1], Scalar.all(0), (int)11);
        }

        FloodFillMask.setTo(Scalar.all(0), InverseFragmentMask);

        RecordFloodFillState();

        Singleton<Profiler>.Instance.LogMethodEnd();
    }

    /// <summary>
    /// Any accepted stroke forces a re-render; passing true re-renders even when the stroke is
    /// rejected.
    /// </summary>
    public void HandleStroke(PaintStroke stroke, bool shouldRerender = false)
    {
        PaintStroke addedStroke = AddStroke(stroke);

        if (addedStroke != null)
        {
            switch (addedStroke.TypeOfStroke)
            {
                case PaintStroke.StrokeType.Add:
                    CreateFloodFillForStroke(addedStroke);
                    break;
                case PaintStroke.StrokeType.Subtract:
                    CreateEraseForStroke(stroke);
                    break;
            }

            shouldRerender = true;
        }

        if (shouldRerender)
        {
            ReRenderFragment();
        }
    }

    public virtual void RenderWithNoPaintStrokes()
    {
        
    }

    /// <summary>
    /// Debug capture happens only when the raw fill mask has set pixels; subscribers are notified
    /// in every case.
    /// </summary>
    public void ReRenderFragment()
    {
        RenderFragmentOutput();

        if (Core.countNonZero(FloodFillMask) > 0)
        {
            Singleton<SurfacePaintingDebugger>.Instance.AddState(FragmentOutputRGB, "RGB ready to composite");
        }

        if (OnImageFragmentRendered != null)
        {
            OnImageFragmentRendered(this);
        }
    }

    /// <summary>
    /// Each filter receives the previous filter's output, and a null from any filter rejects the
    /// stroke without storing it. The stored copy keeps the original points and type, with the
    /// filtered points as ValidPoints.
    /// </summary>
    private PaintStroke AddStroke(PaintStroke newStroke)
    {
        if (newStroke.AllPoints.Count == 0) 
        {
            return null;
        }
            
        List<Point> pointsToUse = newStroke.AllPoints;

        foreach (StrokeFilter filter in strokeFilters)
        {
            pointsToUse = filter.FilterStroke(pointsToUse);
            if (pointsToUse == null)
            {
                return null;
            }
        }

        PaintStroke usedStroke = new PaintStroke(newStroke.AllPoints, newStroke.TypeOfStroke);
        usedStroke.ValidPoints = pointsToUse;
         
        Strokes.Add(usedStroke);

        return usedStroke;
    }

    /// <summary>
    /// Returns early once set. An empty fill stores a zero array, so later calls also return early.
    /// Otherwise Core.mean returns a Scalar whose four components hold zero beyond the image's
    /// channel count.
    /// </summary>
    protected void CalculateAverageYUV()
    {
        if (AverageYUVOfInitialStroke != null)
        {
            return;
        }

        Singleton<Profiler>.Instance.LogMethodStart();

        double[] averageAsArray = new double[3];

        //instead of collecting all the points that make up the stroke,
        //  we'll use the flood filled mask to ensure that the colors we're
        //  collecting are ones that actually matter

        Mat nonZeroLocation = new Mat();
        Core.findNonZero(SmoothFloodFillMask, nonZeroLocation);

        if (nonZeroLocation.size().height == 0)
        {
            AverageYUVOfInitialStroke = averageAsArray;

            Singleton<Profiler>.Instance.LogMethodEnd();
            return;
        }

        Scalar sampleMean = Core.mean(InputImage.Simplified, SmoothFloodFillMask);

        AverageYUVOfInitialStroke = sampleMean.val;

        Singleton<Profiler>.Instance.LogMethodEnd();
    }

    /// <summary>
    /// Resets the fragment to the input RGB first, so an earlier blend never lingers. Any nonzero
    /// smoothed value, even a faint edge of 10, copies the blended pixel. BlendedFragmentRGB must
    /// be assigned before rendering a non-empty fill.
    /// </summary>
    protected void RenderFragmentOutput()
    {
        InputImage.RGB.copyTo(FragmentOutputRGB, FragmentMask);
        int nonZeroPixels = Core.countNonZero(SmoothFloodFillMask);
        if (nonZeroPixels == 0)
        {
            return;
        }

        Singleton<Profiler>.Instance.LogMethodStart();

        BlendedFragmentRGB.copyTo(FragmentOutputRGB, SmoothFloodFillMask);

        Singleton<Profiler>.Instance.LogMethodEnd();
    }

    /// <summary>
    /// Copying into an existing mask keeps the same Mat object, so references such as the
    /// flood-fill filter's Mask stay valid. Cloning keeps later edits from altering the stored
    /// snapshot.
    /// </summary>
    void RestoreFloodFillMask(Mat matState)
    {
        if (matState == null)
        {
            if(floodFillMask != null)
            {
                floodFillMask.Dispose();
            }

            floodFillMask = null;
        }
        else if (floodFillMask != null)
        {
            matState.copyTo(floodFillMask);
        }
        else
        {
            floodFillMask = matState.clone();
        }
    }

    /// <summary>
    /// Reads through the property, so it allocates a zero mask when none exists and then returns
    /// false.
    /// </summary>
    internal bool HasMask()
    {
        int nonZero = Core.countNonZero(FloodFillMask);
        return nonZero > 0;
    }
}
