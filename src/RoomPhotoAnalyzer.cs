using System.Collections.Generic;
using OpenCVForUnity;
using UnityEngine;
using Point = OpenCVForUnity.Point;

/// <summary>
/// Used for analyzing photo of a room for cybefen placement
/// </summary>
public class RoomPhotoAnalyzer
{
    /// <summary>
    /// Operation delegate contract to allow the creation and management of 
    /// operation queues
    /// </summary>
    private delegate void ImageOperationDelegate(ref Mat src);

    /// <summary>
    /// Contract for optional history creation for tools that allow step by step
    /// tweaking of the analysis settings by the user
    /// </summary>
    /// <param name="sample">Sample image processed this step</param>
    /// <param name="desc">Description of the step if required</param>
    public delegate void HistoryCreatedDelegate(Mat sample, string desc);

    /// <summary>
    /// Event to delegate events outward
    /// </summary>
    public event HistoryCreatedDelegate historian;

    // Analysis config values
    private RoomPhotoAnalysisConfig config;

    // Original dimensions for scaling
    private int originalWidth;
    private int originalHeight;

    // Map of our operations tying operation names to their operation contracts
    private Dictionary<RoomPhotoAnalysisConfig.AnalysisOperationType, ImageOperationDelegate> ops;

    // defines our sorting comparison
    private static System.Comparison<LineSegment> CompareFloatDescending = (a, b) => b.Length.CompareTo(a.Length);

    /// <summary>
    /// Init this analyzer
    /// </summary>
    /// <param name="config">This analysis configuration</param>
    public RoomPhotoAnalyzer(HistoryCreatedDelegate historian,  RoomPhotoAnalysisConfig config)
    {
        // Assignment replaces any listeners already attached; passing null turns history off.
        this.historian = historian;
        this.config = config;
    }

    /// <summary>
    /// Gets the ops map
    /// </summary>
    private Dictionary<RoomPhotoAnalysisConfig.AnalysisOperationType, ImageOperationDelegate> Ops
    {
        get
        {
            // Built lazily on first use. Operation types with no entry here are skipped by OpStep.
            if (ops == null)
            {
                ops = new Dictionary<RoomPhotoAnalysisConfig.AnalysisOperationType, ImageOperationDelegate>();
                ops.Add(RoomPhotoAnalysisConfig.AnalysisOperationType.EarlyBlur, BlurEarly);
                ops.Add(RoomPhotoAnalysisConfig.AnalysisOperationType.FinalBlur, BlurFinal);
                ops.Add(RoomPhotoAnalysisConfig.AnalysisOperationType.Downscale, Downscale);
                ops.Add(RoomPhotoAnalysisConfig.AnalysisOperationType.GlobalContrastBrightness, GlobalBrightnessContrast);
                ops.Add(RoomPhotoAnalysisConfig.AnalysisOperationType.Grayscale, GrayscaleConvert);
                ops.Add(RoomPhotoAnalysisConfig.AnalysisOperationType.Upscale, Upscale);
                ops.Add(RoomPhotoAnalysisConfig.AnalysisOperationType.HistorgramEqualize, EqualizeHistorgram);
                ops.Add(RoomPhotoAnalysisConfig.AnalysisOperationType.Posterize, Posterize);
            }
            return ops;
        }
    }

    /// <summary>
    /// Bootstraps an analysis
    /// </summary>
    /// <param name="content">Source image</param>
    /// <param name="OnProcessingComplete">Call back when processing is complete with found lines</param>
    public void Analyze(Mat src, System.Action<List<LineSegment>> OnProcessingComplete)
    {
        Mat.PrintRemainingMats("Analysis Start", false);
        // Recorded before any op runs, so Upscale can restore this exact size after Downscale.
        originalWidth = src.cols();
        originalHeight = src.rows();

        AddToHistory(src, "Original");

        // Start processing
        LeanTween.delayedCall(0.1f, () =>
        {
            // Work starts on a delayed call, so Analyze returns at once and the result arrives
            // later through OnProcessingComplete.
            DoProcessing(src, OnProcessingComplete);
        });
    }

    /// <summary>
    /// Begins processing our source image
    /// </summary>
    /// <param name="src">Source</param>
    /// <param name="OnProcessingComplete">Call back when processing is complete with found lines</param>
    private void DoProcessing(Mat src, System.Action<List<LineSegment>> OnProcessingComplete)
    {
        // might need to yield frames
        LeanTween.delayedCall(0.1f, () =>
        {
            OpStep(0, src, OnProcessingComplete);
        });
    }

    /// <summary>
    /// Recursive queue processing step
    /// </summary>
    /// <param name="indx">Current operation queue index</param>
    /// <param name="src">Source to operate on</param>
    /// <param name="OnProcessingComplete">Call back when processing is complete with found lines</param>
    private void OpStep(int indx, Mat src, System.Action<List<LineSegment>> OnProcessingComplete)
    {
        // Perform our analysis op
        if (indx < config.OrderedSteps.Count)
        {
            // None and unmapped operation types still use up a step and its delay.
            if (config.OrderedSteps[indx].Op != RoomPhotoAnalysisConfig.AnalysisOperationType.None)
            {
                if (Ops.ContainsKey(config.OrderedSteps[indx].Op))
                {
                    // Each op works on src in place; the ref lets an op hand back a different Mat
                    // for the later steps.
                    Ops[config.OrderedSteps[indx].Op](ref src);
                }
            }
            indx++;
        }

        // This will ensure we don't over time budget due to the size of the op queue
        if (indx < config.OrderedSteps.Count)
        {
            // One operation per delayed call, 0.1 s apart, spreads the work over frames; e.g. five
            // steps add about half a second before Canny.
            LeanTween.delayedCall(0.1f, () =>
            {
                OpStep(indx, src, OnProcessingComplete);
            });
            return;
        }

        // Next process the canny operation
        LeanTween.delayedCall(0.1f, () =>
        {
            CannyStep(src, OnProcessingComplete);
        });
    }

    /// <summary>
    /// Operation step 
    /// </summary>
    /// <param name="src">Original source</param>
    /// <param name="OnProcessingComplete">Call back when processing is complete with found lines</param>
    private void CannyStep(Mat src, System.Action<List<LineSegment>> OnProcessingComplete)
    {
        // Canny overwrites src with the edge map and expects 8-bit input, so the queue should have
        // produced one. The final true selects the L2 gradient norm.
        Imgproc.Canny(src, src, config.CannyThreshold1, config.CannyThreshold2, config.CannyAperture, true);
        AddToHistory(src, "Canny");

        // Next process probabilistic hough lines
        LeanTween.delayedCall(0.05f, () =>
        {
            HoughStep(src, OnProcessingComplete);
        });
    }


    /// <summary>
    /// Operation step 
    /// </summary>
    /// <param name="src">Original source</param>
    /// <param name="OnProcessingComplete">Call back when processing is complete with found lines</param>
    private void HoughStep(Mat src, System.Action<List<LineSegment>> OnProcessingComplete)
    {
        Mat lines = new Mat();
        // HoughLinesP yields one element per segment holding four ints: x1, y1, x2, y2.
        Imgproc.HoughLinesP(src, lines, config.Rho, config.Theta, config.Theshold, config.MinLineLength, config.MaxGapToCombine);


        // Produce the line segment data
        List<LineSegment> toReturn = new List<LineSegment>();

        // Example: 10 segments in a 10x1 mat of 4 channels give a total of 40, read below as 10
        // groups of four.
        int total = (int)lines.cols() * lines.rows() * lines.channels();
        if (total > 0)
        {
            // get the indicies from the linearized mat provided by open cv
            int[] data = new int[total];
            lines.get(0, 0, data);
            for (int i = 0; i < data.Length; i += 4)
            {
                // Each segment is named by its offset into data, so the names run 0, 4, 8 rather
                // than 0, 1, 2.
                toReturn.Add(new LineSegment(new Point((double)data[i], (double)data[i + 1]), new Point((double)data[i + 2], (double)data[i + 3]), i.ToString()));
            }
        }
        // lines is released once its data has been copied out; src is not disposed by this class.
        lines.Dispose();

        // Check for results to return 
        if (toReturn.Count > 0)
        {
            // Need our top N lines, so to do that we sort...cause sorting things is FUN
            toReturn.Sort(CompareFloatDescending);

            // The filter receives the segments longest first.
            LineSegmentSetFilter filter = new LineSegmentSetFilter(toReturn);

            // return the filtered list
            Mat.PrintRemainingMats("Analysis Stopped", false);

            OnProcessingComplete(filter.OutputSet);
        }
        else
        {
            Mat.PrintRemainingMats("Analysis Stopped", false);
            // With no lines the callback still fires, with an empty list.
            OnProcessingComplete(toReturn);
        }
    }

    /// <summary>
    /// Step to equalize the histogram
    /// </summary>
    /// <param name="src"></param>
    private void EqualizeHistorgram(ref Mat src)
    {
        // prereq that our source is grayscale, as listed
        if (src.type() != CvType.CV_8UC1)
        {
            // Convert the input to be a grey scale
            GrayscaleConvert(ref src);
        }

        // equalizeHist accepts only single-channel 8-bit input, hence the conversion above.
        Imgproc.equalizeHist(src, src);
        AddToHistory(src, "Equalized");
    }

    /// <summary>
    /// Global brightness \ contrast
    /// </summary>
    /// <param name="src"></param>
    private void GlobalBrightnessContrast(ref Mat src)
    {
        // Alpha 1 with beta 0 would leave every pixel unchanged, so the pass is skipped. Otherwise
        // each pixel becomes alpha*p+beta, saturated to the type range, e.g. alpha 1.5 and beta 10
        // turn 100 into 160.
        if (config.BrightnessContrastAlpha != 1.0f || config.BrightnessContrastBeta != 0.0f)
        {
            // Do contrast and brightness
            src.convertTo(src, src.type(), config.BrightnessContrastAlpha, config.BrightnessContrastBeta);
            AddToHistory(src, "G-Contrast");
        }
    }

    // Will perform an early blur on the image
    private void BlurEarly(ref Mat src)
    {
        // A zero or negative kernel disables the blur. medianBlur needs an odd size, so 4 becomes
        // 5 while 5 stays 5.
        if (config.EarlyBlurKernal <= 0) { return; }

        // Has to be odd input only
        int toUse = (config.EarlyBlurKernal % 2 == 0) ? config.EarlyBlurKernal + 1 : config.EarlyBlurKernal;

        // Gives us the best results so far
        Imgproc.medianBlur(src, src, toUse);
        AddToHistory(src, "Early Blur");
    }

    // Will perform an final blur on the image
    private void BlurFinal(ref Mat src)
    {
        // Same rule as the early blur: zero or negative skips the blur, and an even size is raised
        // by one.
        if (config.FinalBlurKernal <= 0) { return; }

        // Has to be odd, so if even, add one, if odd just leave it
        int toUse = (config.FinalBlurKernal % 2 == 0) ? config.FinalBlurKernal + 1 : config.FinalBlurKernal;
        Imgproc.medianBlur(src, src, toUse);
        AddToHistory(src, "Final Blur");
    }

    /// <summary>
    /// Downscale for faster analysis
    /// </summary>
    /// <param name="src">Original bitmap</param>
    private void Downscale(ref Mat src)
    {
        // A factor of 1 means no resize, e.g. 0.5 turns 1920x1080 into 960x540. Upscale checks the
        // same value, so the two stay paired.
        if (config.RescaleSize == 1f) { return; }
        Imgproc.resize(src, src, new Size(), config.RescaleSize, config.RescaleSize, Imgproc.INTER_LANCZOS4);
        AddToHistory(src, "Downscaled");
    }

    /// <summary>
    /// Upscales the texture again after we did our processing
    /// </summary>
    /// <param name="src"></param>
    private void Upscale(ref Mat src)
    {
        if (config.RescaleSize == 1f) { return; }
        // Resizes to the size recorded in Analyze rather than dividing by the factor, so rounding
        // in Downscale cannot leave the result a pixel off.
        Imgproc.resize(src, src, new Size(originalWidth, originalHeight), 0, 0, Imgproc.INTER_LANCZOS4);
        AddToHistory(src, "Upscaled");
    }

    /// <summary>
    /// Converts colors to gray
    /// </summary>
    /// <param name="src">Original bitmap</param>
    private void GrayscaleConvert(ref Mat src)
    {
        // Expects a colour source; the other ops call this only when the mat is not already 8-bit
        // single channel.
        Imgproc.cvtColor(src, src, Imgproc.COLOR_RGB2GRAY);
        AddToHistory(src, "Grayscale");
    }

    /// <summary>
    /// Posterizes the image by clustering its gray levels
    /// </summary>
    /// <param name="src">Original bitmap</param>
    private void Posterize(ref Mat src)
    {
        // prereq that our source is grayscale, as listed
        if (src.type() != CvType.CV_8UC1)
        {
            // Convert the input to be a grey scale
            GrayscaleConvert(ref src);
        }

        // Kept so the flat label column can be folded back into the image shape.
        int rows = src.rows();

        // Create a new matrix that has all of the pixels from the src image
        Mat samples = src.reshape(1, src.rows() * src.cols());

        // Convert to something kmeans will work on, like floats.
        // If your image is huge, you will want to downscale it before this so 
        // we aren't crunching a bunch of information we don't need
        Mat samplesFloat = new Mat();
        Mat labels = new Mat();
        Mat clusters = new Mat();

        // How many posterize levels we want, lower = more blocky less color
        int attempts = config.PosterizeAttempts;
        // PosterizeAttempts serves both as the iteration cap and as the number of kmeans restarts.
        int levels = config.PosterizeLevels;
        // Epsilon value, defines the minimum centroid of the cluster distances
        double epsilon = 0.001;

        // Scales 0..255 to 0..1 floats for kmeans; only the depth changes here, and the single
        // channel is kept.
        samples.convertTo(samplesFloat, CvType.CV_32FC3, 1.0 / 255.0);

        // The main workhorse here is kmeans cluster, it attempts to group colors
        // into the specified number of levels. We also specify a minimum epsilon
        // value or the smallest category centroid we wish to allow
        double compactness = Core.kmeans(samplesFloat, levels, labels, new TermCriteria(TermCriteria.EPS + TermCriteria.MAX_ITER, attempts, epsilon), attempts, Core.KMEANS_PP_CENTERS, clusters);

        // now rebuild the source as a 1 column matrix of equal labels
        Mat postered = labels.reshape(1, rows);
        // Labels come back as ints from 0 to levels-1 and become bytes here.
        postered.convertTo(postered, CvType.CV_8UC1);

        // combine with our source
        Core.multiply(postered, Scalar.all(32), src);

        // The multiply above maps label n to gray 32*n, e.g. label 3 gives 96; a ninth level would
        // give 256 and saturate to 255.
        AddToHistory(src, "Posterized(" + compactness + ")");

        // Only the temporaries are released; src keeps the posterized result.
        samples.Dispose();
        samplesFloat.Dispose();
        labels.Dispose();
        clusters.Dispose();
    }
    
    /// <summary>
    /// Convenience method for posting updates optionally to the history
    /// </summary>
    /// <param name="sample">Upated source</param>
    /// <param name="msg">Optional descriptive message</param>
    private void AddToHistory(Mat sample, string msg = "")
    {
        // Nothing is posted when no listener is attached.
        if (historian != null)
        {
            historian(sample, msg);
        }
    }

    #region debug
    private List<LineSegment> GetFakeLineSegmentData()
    {
        return new List<LineSegment>()
        {
            new LineSegment(new Point(100, 100), new Point(100, 300), "1"),
            new LineSegment(new Point(104, 301), new Point(104, 400), "2"),
            new LineSegment(new Point(107, 390), new Point(106, 600), "3")
        };
    }
    #endregion
}
