/*
 * Renders painted surfaces over an input photo and blends the result with the photo's own
 * lighting. GenerateMasks gives each painter's surface objects a distinct grey shade and renders
 * them once. It then cuts one fragment mask per painter from that render by grey range.
 * GenerateRender applies surface treatments, renders the treated surfaces into RenderedMat, builds
 * BlendedRGB, and hands each painter either BlendedRGB or the unchanged input RGB. The blend reads
 * the fragment masks and caches per-surface-type lighting averages, which, like both Mats, are
 * released only by Unload.
 */
using IO.Swagger.Model;
using OpenCVForUnity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FullImageSurfaceRenderer : MonoBehaviour {

    public PaintingInputImage InputImage;
    public Material ColoredMaskMaterial;

    Mat renderedMat;
    /// <summary>
    /// Assigning a new Mat disposes the previous one, so this component owns whatever Mat is stored
    /// here.
    /// </summary>
    public Mat RenderedMat {
        get { return renderedMat; }
        set {
            if (renderedMat != null) {
                renderedMat.Dispose();
            }
            renderedMat = value;
        }
    }
    Mat blendedRGB;
    /// <summary>
    /// Allocated on first read with the input RGB's size and type, zero-filled, and reused by every
    /// later blend until Unload.
    /// </summary>
    public Mat BlendedRGB {
        get {
            if (blendedRGB == null) {
                Singleton<Profiler>.Instance.LogMethodStart(string.Empty);
                blendedRGB = new Mat(InputImage.RGB.size(), InputImage.RGB.type());
                blendedRGB.setTo(Scalar.all(0));
                Singleton<Profiler>.Instance.LogMethodEnd(string.Empty);
            }
            return blendedRGB;
        }
    }
    /// <summary>
    /// Maps each surface type to the truncated mean of channel 2 of the lighting contributions
    /// inside that surface's fragment mask. It is built on the first blended render and cleared
    /// only by Unload, so masks changed afterwards do not refresh it.
    /// </summary>
    Dictionary<SurfaceManager.SurfaceType, int> avgSourceValueDictionary;

    /// <summary>
    /// Releases both cached Mats and the average cache, so the next render reallocates BlendedRGB
    /// and recomputes the averages.
    /// </summary>
    public void Unload() {
        if (blendedRGB != null) {
            blendedRGB.Dispose();
            blendedRGB = null;
        }
        if (renderedMat != null) {
            renderedMat.Dispose();
            renderedMat = null;
        }
        avgSourceValueDictionary = null;
    }

    public IEnumerator GenerateRender(Texture2D inputTexture, Camera renderCamera, List<SurfaceRenderFragmentPainter> surfacePainters, Action renderMatGenerated = null) {
        List<GameObject> surfaceObjects = new List<GameObject>();
        List<SurfaceRenderFragmentPainter> surfacePaintersWithError = new List<SurfaceRenderFragmentPainter>();
        foreach (SurfaceRenderFragmentPainter surfacePainter in surfacePainters) {
            int surfaceTreatmentsApplied = 0;
            foreach (SurfaceRepresentation surfaceRepresentation in surfacePainter.SurfaceRepresentations) {
                surfaceObjects.Add(surfaceRepresentation.SurfaceObject);
                // Each painter's bump-map light simply follows the editor's current surface-light
                // setting.
                surfacePainter.BumpmapLight.enabled = Singleton<ProjectEditor>.Instance.EnableSurfaceLights;
                // Completion is reported through this callback; the count only advances while this
                // component is still alive by Unity's null check.
                surfaceRepresentation.ApplySurfaceTreatementToSurfaceObject((bool successful) => {
                    if (this != null) {
                        surfaceTreatmentsApplied++;
                        if (successful == false) {
                            surfacePaintersWithError.Add(surfacePainter);
                        }
                    }
                });
            }
            // Waits one frame at a time until every representation of this painter has reported
            // back, so treatments finish painter by painter before any rendering starts.
            while (surfaceTreatmentsApplied < surfacePainter.SurfaceRepresentations.Count) {
                yield return null;
            }
        }
        Vector2 textureSize = new Vector2(inputTexture.width, inputTexture.height);
        yield return Singleton<RenderGenerator>.Instance.GenerateRenderInPlace(
            textureSize,
            surfaceObjects.ToArray(),
            null,
            null,
            renderCamera,
            (Mat renderMat, Texture2D renderedTexture) => {
                // Ownership of the rendered Mat passes to RenderedMat; the blend must run before
                // painters receive BlendedRGB.
                RenderedMat = renderMat;
                GenerateBlendedRender(surfacePainters);
                ApplyBlendedRGBToSurfacePainters(surfacePainters);
                Destroy(renderedTexture);
                if (renderMatGenerated != null) {
                    renderMatGenerated();
                }
            }
        );
    }

    public IEnumerator GenerateMasks(Texture2D inputTexture, Camera renderCamera, List<SurfaceRenderFragmentPainter> surfacePainters, Action renderMatGenerated = null) {
        List<GameObject> surfaceObjects = new List<GameObject>();
        float greyLevel = 0.1f;
        // Need to avoid having almost black mask, because screenshot turns RGB value [0,0,0,0] to [0,0,0,1]. 
        // Thus a black mask could have the wrong RGB value of [0,0,0] if compared with all of the mask. Thus the minimum
        // grey level is now 0.1f
        float greyLevelIncrement = 0.9f / surfacePainters.Count;
        // With three painters the step is 0.3, so their objects are drawn at grey 0.1, 0.4 and
        // 0.7, and the last shade always stays below 1.
        foreach (SurfaceRenderFragmentPainter surfacePainter in surfacePainters) {
            foreach (SurfaceRepresentation surfaceRepresentation in surfacePainter.SurfaceRepresentations) {
                surfaceObjects.Add(surfaceRepresentation.SurfaceObject);
                Renderer renderer = surfaceRepresentation.SurfaceObject.GetComponent<Renderer>();
                // Reading renderer.material gives each renderer its own material instance, so the
                // colour set next applies to this object only.
                renderer.material = ColoredMaskMaterial;
                renderer.material.color = new Color(greyLevel, greyLevel, greyLevel, 1f);
            }
            greyLevel += greyLevelIncrement;
        }
        Vector2 textureSize = new Vector2(inputTexture.width, inputTexture.height);
        yield return Singleton<RenderGenerator>.Instance.GenerateRenderInPlace(
            textureSize,
            surfaceObjects.ToArray(),
            null,
            null,
            renderCamera,
            (Mat renderMat, Texture2D renderedTexture) => {
                Imgproc.cvtColor(renderMat, renderMat, Imgproc.COLOR_HSV2RGB);

                // Recomputes the same shades on a 0 to 255 scale: 0.1 becomes 25.5, and the step
                // 229.5 / count equals 0.9 / count times 255.
                greyLevel = 0.1f * 255;
                greyLevelIncrement = (255 - 25.5f) / surfacePainters.Count;
                // Half a step minus 0.01 keeps neighbouring ranges apart. With three painters the
                // step is 76.5 and epsilon is 38.24, so the first range is -12.74 to 63.74 and the
                // second is 63.76 to 140.24.
                float greyLevelMaskEpsilon = (greyLevelIncrement / 2) - 0.01f;
                foreach (SurfaceRenderFragmentPainter surfacePainter in surfacePainters) {
                    Mat mask = new Mat(renderMat.size(), CvType.CV_8UC1);
                    mask.setTo(Scalar.all(0));
                    float minRange = greyLevel - greyLevelMaskEpsilon;
                    float maxRange = greyLevel + greyLevelMaskEpsilon;
                    // A pixel lands in the mask only when all three channels fall inside the
                    // range; the fourth bound spans 0 to 255.
                    Core.inRange(
                        renderMat,
                        new Scalar(minRange, minRange, minRange, 0),
                        new Scalar(maxRange, maxRange, maxRange, 255),
                        mask
                    );
                    // Every painter receives a fresh mask Mat on each call.
                    surfacePainter.ImageFragmentPainter.FragmentMask = mask;
                    greyLevel += greyLevelIncrement;
                }
                Destroy(renderedTexture);
                if (renderMatGenerated != null) {
                    renderMatGenerated();
                }
            }
        );
    }

    /// <summary>
    /// Painters with no treatment application, or a null treatment, show the original photo. All
    /// others share the single BlendedRGB instance rather than a copy.
    /// </summary>
    public void ApplyBlendedRGBToSurfacePainters(List<SurfaceRenderFragmentPainter> surfacePainters) {
        foreach (SurfaceRenderFragmentPainter surfacePainter in surfacePainters) {
            SurfaceTreatment surfaceTreatment = surfacePainter.SurfaceTreatmentApplication == null ? null : surfacePainter.SurfaceTreatmentApplication.ProductAsSurfaceTreatment();
            if (surfaceTreatment == null || GenieDataLibrary.IsNullTreatment(surfaceTreatment)) {
                surfacePainter.ImageFragmentPainter.BlendedFragmentRGB = InputImage.RGB;
                continue;
            }
            surfacePainter.ImageFragmentPainter.BlendedFragmentRGB = BlendedRGB;
        }
    }
    
    public void GenerateBlendedRender(List<SurfaceRenderFragmentPainter> surfacePainters) {
        
        List<Mat> renderedMatSeparated = new List<Mat>();
        Core.split(RenderedMat, renderedMatSeparated);
        // Channel 2 is the value channel of the HSV render; if it is zero everywhere, nothing was
        // painted and the photo is used as is.
        int nonZeroPixels = Core.countNonZero(renderedMatSeparated[2]);
        if (nonZeroPixels == 0) {
            // Fast base case if none of the surface has any colour
            InputImage.RGB.copyTo(BlendedRGB);
            return;
        }

        // When the source is not to be used, or the shadow mix weight is zero or less, the render
        // is converted straight to RGB with no lighting from the photo.
        if (InputImage.RenderStrategy == BlurStrategy.DontUseSourceAtAll || InputImage.ShadowMixingContribution <= 0) {
            BlendedRGB.setTo(Scalar.all(0));
            Imgproc.cvtColor(RenderedMat, BlendedRGB, Imgproc.COLOR_HSV2RGB);
        } else {
            FastGenerateBlendedRenderFragment(surfacePainters);
        }
    }

    protected void FastGenerateBlendedRenderFragment(List<SurfaceRenderFragmentPainter> surfacePainters) {

        Singleton<Profiler>.Instance.LogMethodStart(string.Empty);
        if (avgSourceValueDictionary == null) {
            avgSourceValueDictionary = new Dictionary<SurfaceManager.SurfaceType, int>();
            foreach (SurfaceRenderFragmentPainter surfacePainter in surfacePainters) {
                double[] avgSourceValues = CalculateAverageHSVOfLightingContributions(surfacePainter.ImageFragmentPainter.FragmentMask);
                // Dictionary.Add throws on a repeated key, so each painter needs its own
                // RoomSurfaceType. Only the channel-2 mean is kept, truncated to int.
                avgSourceValueDictionary.Add(surfacePainter.RoomSurfaceType, (int)avgSourceValues[2]);
            }
        }

        double totalValue = 0;
        foreach (SurfaceRenderFragmentPainter surfacePainter in surfacePainters) {
            double renderedFragmentValue = avgSourceValueDictionary[surfacePainter.RoomSurfaceType];
            totalValue += renderedFragmentValue;
        }

        // A negative total returns before anything is written, leaving BlendedRGB as it was.
        if (totalValue < 0) {
            Singleton<Profiler>.Instance.LogMethodEnd(string.Empty);
            return;
        }

        List<Mat> renderedMatSeparatedList = new List<Mat>();
        Core.split(RenderedMat, renderedMatSeparatedList);
        List<Mat> inputLightingContributionsSeparated = new List<Mat>();
        Core.split(InputImage.LightingContributions, inputLightingContributionsSeparated);
        Mat originalLightingContribution = inputLightingContributionsSeparated[2];
	
        Mat renderedMat = renderedMatSeparatedList[2];
        Singleton<SurfacePaintingDebugger>.Instance.AddState(renderedMat, "renderedFragmentValue");


        //This is actually baking everything done earlier. The original use of render surface painter is the HSV color. The value is then compensated with a subtraction of defaultObjectValue so that the shadining is still visible. The value then afterwards increased by the shading.
        Mat hsvColorValue = renderedMatSeparatedList[2];
        Singleton<SurfacePaintingDebugger>.Instance.AddState(hsvColorValue, "hsvColorValue");
	
        Mat subtractedContributions = new Mat(renderedMat.size(), 1);
        subtractedContributions.setTo(Scalar.all(0));


        Mat floatHsvColorValue = new Mat(hsvColorValue.size(), 1);
        floatHsvColorValue.setTo(Scalar.all(0));

        Mat temporaryMask = new Mat(renderedMat.size(), CvType.CV_8UC1);
        Mat maskOneChannel = new Mat(InputImage.RGB.size(), CvType.CV_8UC1);
	
        foreach (SurfaceRenderFragmentPainter surfacePainter in surfacePainters) {
            double fragmentValue = avgSourceValueDictionary[surfacePainter.RoomSurfaceType];
            if (fragmentValue < 0) {
                continue;
            }
            maskOneChannel.setTo(Scalar.all(0));
            // Ones inside this painter's fragment mask make the subtraction below touch only that
            // surface's pixels.
            maskOneChannel.setTo(Scalar.all(1), surfacePainter.ImageFragmentPainter.FragmentMask);

            // Each pixel becomes how far its lighting value sits above or below its own surface's
            // average; for example, lighting 150 on a surface averaging 120 gives 30.
            Core.subtract(originalLightingContribution, Scalar.all(fragmentValue), subtractedContributions, maskOneChannel, CvType.CV_32S);
        }

        // Scales the offsets by the mix weight; with weight 0.5, the offset of 30 becomes 15.
        Core.multiply(subtractedContributions, Scalar.all(InputImage.ShadowMixingContribution), subtractedContributions);
        maskOneChannel.setTo(Scalar.all(1));
        // Adds the offsets to the rendered value over the whole image; a rendered value of 200
        // with offset 15 gives 215.
        Core.add(renderedMat, subtractedContributions, floatHsvColorValue, maskOneChannel, CvType.CV_32S);
        maskOneChannel.Dispose();

        // Clamps to 0 to 255 before conversion to 8 bits, so a rendered value of 250 plus 15 stays
        // at 255.
        Core.min(floatHsvColorValue, Scalar.all(255), floatHsvColorValue);
        Core.max(floatHsvColorValue, Scalar.all(0), floatHsvColorValue);
        floatHsvColorValue.convertTo(temporaryMask, CvType.CV_8UC1);

        temporaryMask.copyTo(hsvColorValue);
        Singleton<SurfacePaintingDebugger>.Instance.AddState(hsvColorValue, "hsvColorValue after copyTo(hsvColorValue)");

        // Puts the adjusted value channel back with the render's original hue and saturation
        // before merging and converting to RGB.
        renderedMatSeparatedList[2] = temporaryMask;
        Mat blendedHSV = new Mat(InputImage.HSV.size(),InputImage.HSV.type());
        Core.merge(renderedMatSeparatedList, blendedHSV);
        Singleton<SurfacePaintingDebugger>.Instance.AddState(blendedHSV, "blendedHSV after new algo merge");
        BlendedRGB.setTo(Scalar.all(0));
        Imgproc.cvtColor(blendedHSV, BlendedRGB, Imgproc.COLOR_HSV2RGB);


        Singleton<SurfacePaintingDebugger>.Instance.AddState(BlendedRGB, "BlendedFragmentRGB after new algo");

        // All split channels and temporaries are disposed here, since each blend allocates new
        // ones.
        foreach (Mat mat in inputLightingContributionsSeparated) {
            mat.Dispose();
        }
        inputLightingContributionsSeparated.Clear();
        foreach (Mat mat in renderedMatSeparatedList) {
            mat.Dispose();
        }
        renderedMatSeparatedList.Clear();

        subtractedContributions.Dispose();
        floatHsvColorValue.Dispose();
        temporaryMask.Dispose();
        blendedHSV.Dispose();

        Singleton<Profiler>.Instance.LogMethodEnd(string.Empty);
    }

    /// <summary>
    /// Core.mean averages each channel over the non-zero mask pixels; callers use index 2 of the
    /// returned values.
    /// </summary>
    protected double[] CalculateAverageHSVOfLightingContributions(Mat mask) {
        Singleton<Profiler>.Instance.LogMethodStart(string.Empty);
        Scalar avgValue = Core.mean(InputImage.LightingContributions, mask);
        Singleton<Profiler>.Instance.LogMethodEnd(string.Empty);
        return avgValue.val;
    }
}
