/*
 * Keeps one composite RGB image that starts as a copy of the editor's input texture and collects
 * every rendered image fragment. While enabled, it listens for fragment-rendered events and lets
 * each fragment write into the composite Mat. It then raises OnCompositeImageRendered with a
 * texture refreshed from that Mat.
 */
using IO.Swagger.Model;
using OpenCVForUnity;
using UnityEngine;

public class ImageCompositor : MonoBehaviour {

    Texture2D outputTexture;

    /// <summary>
    /// Drops both the texture and the Mat, so the next access rebuilds the composite from the input
    /// texture.
    /// </summary>
    public void Reset() {
        if (outputRGB != null) {
            outputRGB.Dispose();
        }
        outputRGB = null;
        Destroy(outputTexture);
        outputTexture = null;
    }

    public Texture2D InputTexture {
        get { return Singleton<ProjectEditor>.Instance.InputTexture; }
    }
    public Texture2D OutputTexture {
        get {
            if (outputTexture == null) {
                outputTexture = new Texture2D(InputTexture.width, InputTexture.height);
            }

            // The Mat is copied into the texture on every read, so each access costs a full
            // conversion.
            Utils.matToTexture2D(OutputRGB, outputTexture);
            return outputTexture;
        }
        set {
            if (outputTexture != null) {
                Destroy(outputTexture);
                outputTexture = null;
            }
            // A texture value is loaded into the composite Mat; null discards the Mat so the next
            // read starts again from the input texture.
            if (value != null) {
                Utils.texture2DToMat(value, OutputRGB);
            } else {
                if (outputRGB != null) {
                    outputRGB.Dispose();
                }
                outputRGB = null;
            }
        }
    }

    Mat outputRGB;
    Mat OutputRGB {
        get {
            if (outputRGB == null) {
                outputRGB = new Mat(InputTexture.height, InputTexture.width, CvType.CV_8UC3);
                Utils.texture2DToMat(InputTexture, outputRGB);
            }
            return outputRGB;
        }
    }


    public delegate void CompositeImageRendered(Texture2D compositeImage);
    public static CompositeImageRendered OnCompositeImageRendered;

    void OnEnable() {
        ImageFragmentPainter.OnImageFragmentRendered += HandleImageFragmentRendered;
    }

    void OnDisable() {
        ImageFragmentPainter.OnImageFragmentRendered -= HandleImageFragmentRendered;
    }


    void HandleImageFragmentRendered(ImageFragmentPainter imageFragmentPainter) {
        imageFragmentPainter.ApplyFragmentToMat(OutputRGB);
        if (OnCompositeImageRendered != null) {
            OnCompositeImageRendered(OutputTexture);
        }
    }
}
