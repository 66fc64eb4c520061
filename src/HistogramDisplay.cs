/*
 * Renders a histogram from a SurfaceAnalyzer result into a RawImage through an OpenCV matrix, with
 * log-scaled bars, a shaded band between mean minus and mean plus one standard deviation, and a
 * red mean line. The texture is sized once from the display's rect and the matrix once from that
 * texture, so both keep those dimensions for the component's lifetime and are released in
 * OnDestroy. ShowHistogram stores the result, redraws and activates the object; the debug text
 * reports the share of histogram rows whose count passes a small fraction of the total.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HistogramDisplay : MonoBehaviour {
    public RawImage Display;
    public Text DebugText;

    private SurfaceAnalyzer.AnalysisResult analysis;
    private Texture2D texture;
    private OpenCVForUnity.Mat drawingMat;

    protected SurfaceAnalyzer.AnalysisResult Analysis {
        get {
            return analysis;
        }
        set {
            analysis = value;
        }
    }

    private void OnDestroy() {
        if (texture != null)
            Destroy(texture);

        if(drawingMat != null) {
            drawingMat.Dispose();
            drawingMat = null;
        }
    }

    private Texture2D Texture {
        get {
            if (texture == null) {
                RectTransform dispalyRT = (RectTransform)Display.transform;
                texture = new Texture2D((int)dispalyRT.rect.width, (int)dispalyRT.rect.height);
                Display.material.mainTexture = texture;
                Display.texture = texture; 
            }
            return texture;
        }
    }

    protected OpenCVForUnity.Mat DrawingMat {
        get {
            if (drawingMat == null) {
                // Rows are the texture height and columns its width, with four 8-bit channels,
                // matching what matToTexture2D copies into Texture.
                drawingMat = OpenCVForUnity.Mat.zeros(Texture.height, Texture.width, OpenCVForUnity.CvType.CV_8UC4);
            }
            return drawingMat;
        }
    }

    private void DisplayHistogram() {
        if(Analysis == null) {
            Debug.Log("No ANalysis set, nothing to display");
            return;
        }

        if (Analysis.Max == 0) {
            Debug.Log("Analaysis max = 0 - nothing to display");
            return;
        }

        // Clears the previous drawing, because the matrix is reused across calls.
        DrawingMat.setTo(OpenCVForUnity.Scalar.all(0));
        // bins holding no more than this fraction of all pixels count as noise/outliers and are excluded
        float bottomChannelExclusionThreshold = 0.00048828125f;       
        int histRows = Analysis.Histogram.rows();
        // Horizontal pixels per bin, at least 1: a 512-wide texture with 256 rows gives 2, which
        // is also used as the bar thickness.
        int histScaleX = (int)Mathf.Max(1, Texture.width / (float)histRows);        
        int debugRowCounter = 0;

        // Heights use log10 of a value over log10 of Max, so a mean of 100 with Max 10000 sits at
        // half height, measured up from the bottom row.
        float meanScale = (float)(System.Math.Log(Analysis.Mean, 10) / (float)System.Math.Log(Analysis.Max, 10));
        float meanHeight = (Texture.height - (meanScale * Texture.height));
        float stdScale = (float)(System.Math.Log(Analysis.Mean + Analysis.StdDev, 10) / (float)System.Math.Log(Analysis.Max, 10));
        // When StdDev exceeds Mean, the lower band edge falls to the bottom instead of taking the
        // log of a negative number.
        float stdScale2 = Analysis.StdDev > Analysis.Mean ? 0 : (float)(System.Math.Log(Analysis.Mean - Analysis.StdDev, 10) / (float)System.Math.Log(Analysis.Max, 10));
        float stdHeight = (Texture.height - Texture.height * stdScale2);
        float stdHeight2 = (Texture.height - Texture.height * stdScale);
        OpenCVForUnity.Point stdPoint1 = new OpenCVForUnity.Point(0, stdHeight);
        OpenCVForUnity.Point stdPoint2 = new OpenCVForUnity.Point(Texture.width, stdHeight2);        
        OpenCVForUnity.Imgproc.rectangle(DrawingMat, stdPoint1, stdPoint2, new OpenCVForUnity.Scalar(255, 0, 0, 100), -1);

        int numTotalChannelBins = 0;
        int numThresholdMetChannelBins = 0;
        for (int ii = 0; ii < histRows; ii++ ) {
            // Incremented before the empty-bin skip, so it equals ii + 1 and gives later bins a
            // lighter gray.
            debugRowCounter++;
            double celVal = Analysis.Histogram.get(ii, 0)[0];
            if(celVal == 0) {
                continue;
            }
            // i have 256 rows representing pixel values from 0 to 255, the number of lit pixels represents the total for that pixel value
            // we might some rows where they dont exist

            numTotalChannelBins++;            
            float percentageOfTotal = (float)(celVal / Analysis.TotalValue);
            int lineColor = 55;
            // Example: 100 of 100000 pixels is 0.001, above the threshold, so the bar gets alpha
            // 255 and is counted; smaller bins are drawn with alpha 55.
            if(percentageOfTotal > bottomChannelExclusionThreshold) {
                lineColor = 255;
                numThresholdMetChannelBins++;
            }
            float barAxisScale = (float)(System.Math.Log(celVal, 10) / (float)System.Math.Log(Analysis.Max, 10)); // scale the bars to the Max
            float height = barAxisScale * Texture.height;
            OpenCVForUnity.Imgproc.line(DrawingMat, new OpenCVForUnity.Point(ii * histScaleX, Texture.height), new OpenCVForUnity.Point(ii * histScaleX, Texture.height - height), new OpenCVForUnity.Scalar(debugRowCounter, debugRowCounter, debugRowCounter, lineColor), histScaleX);            
        }

        // since we're only using channel data thats passed a chanel exclusion threshold we count the number of bins representing those channels
        // (each channel having a count above our treshold) relative to all histogram rows
        float binPercentage = (float)numThresholdMetChannelBins / (float)histRows;

        // we'll use that bin percentage as noise outlier excluded percentage
        int percentage = (int)(100.0f * binPercentage);
        OpenCVForUnity.Imgproc.line(DrawingMat, new OpenCVForUnity.Point(0, meanHeight), new OpenCVForUnity.Point(Texture.width, meanHeight), new OpenCVForUnity.Scalar(255, 0, 0, 255), 1);
        // The share is taken over all rows, empty ones included: 64 qualifying bins out of 256
        // rows show 25%.
        DebugText.text = percentage.ToString() + "%";
        OpenCVForUnity.Utils.matToTexture2D(DrawingMat, Texture);
    }

    public void ShowHistogram(SurfaceAnalyzer.AnalysisResult analysis) {
        Analysis = analysis;
        DisplayHistogram();
        gameObject.SetActive(true);
    }

    public void HideHistogram() {
        gameObject.SetActive(false);
    }
}
