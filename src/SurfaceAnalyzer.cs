/*
 * Builds a histogram of an image's first channel under a mask and summarises it. AnalyzeFragment
 * computes the histogram and passes it to AnalyzeHistogram, which takes its statistics over the
 * non-zero bin counts rather than over pixel values. The share of those bins lying within one
 * standard deviation of their mean becomes the recommended sensitivity. TestDisplayDistMat feeds a
 * whole texture, converted to YUV, through the same path.
 */
using OpenCVForUnity;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using Stratus.Utilities;

public class SurfaceAnalyzer
{
    public class AnalysisResult
    {
        public Mat Histogram;
        public double Mean;
        public double StdDev;
        public double Max;
        public double TotalValue;
        public int BucketsWithinOneStdOfMean;
        public float PercentWithinOneStdOfMean;
        public float RecommendedSensitivity;

        public override string ToString()
        {
            return "Analysis Result: Mean(" + Mean + ") StdDev(" + StdDev + ") #BucketsStdOne(" + BucketsWithinOneStdOfMean + ") Recommendation: " + RecommendedSensitivity;
        }
    }

    /// <summary>
    /// If the histogram has no non-zero bins, a placeholder result is returned instead, with every
    /// statistic set to 1 and TotalValue left at 0.
    /// </summary>
    public AnalysisResult AnalyzeFragment(Mat yuvSource, Mat fragmentMask, int binCount = 255)
    {
        List<Mat> images = new List<Mat> { yuvSource };
        MatOfInt channels = new MatOfInt(0);
        MatOfFloat range = new MatOfFloat(0, 255);
        Mat yuvHist = new Mat();
        MatOfInt histSize = new MatOfInt(binCount);

        Imgproc.calcHist(images, channels, fragmentMask, yuvHist, histSize, range);

        string val = string.Empty;
        for (int yuvIDX = 0; yuvIDX < yuvHist.rows(); ++yuvIDX)
        {
            val += " (" + yuvIDX.ToString() + ") " + yuvHist.get(yuvIDX, 0)[0].ToString() + "\n";
        }

        double standardDeviation = 0;
        double mean = 0;
        double max = 0;

        int bucketsWithinRange = 0;
        int rangeCount = -1;
        double totalValue = 0;

        float recommendation = 0f;

        AnalysisResult returner = null;
        // The ref arguments are not in parameter order. rangeCount receives the number of bins
        // within one standard deviation, and bucketsWithinRange receives the number of non-zero
        // bins. For non-zero bins 2, 4 and 6, the mean is 4 and the deviation is about 1.63. Only
        // the bin of 4 lies within range, so the ratio is 1/3.
        if (AnalyzeHistogram(yuvHist, ref standardDeviation, ref mean, ref rangeCount, ref max, ref bucketsWithinRange, ref totalValue))
        {
            float percentWithinRange = (float)rangeCount / (float)bucketsWithinRange;

            recommendation = percentWithinRange;

            returner = new AnalysisResult
            {
                Histogram = yuvHist,
                Mean = mean,
                StdDev = standardDeviation,
                Max = max,
                TotalValue = totalValue,
                BucketsWithinOneStdOfMean = rangeCount,
                PercentWithinOneStdOfMean = percentWithinRange,
                RecommendedSensitivity = recommendation
            };
        }
        else
        {
            returner = new AnalysisResult
            {
                Histogram = yuvHist,
                Mean = 1,
                StdDev = 1,
                Max = 1,
                BucketsWithinOneStdOfMean = 1,
                PercentWithinOneStdOfMean = 1f,
                RecommendedSensitivity = 1
            };
        }

        return returner;
    }

    public AnalysisResult TestDisplayDistMat(Texture2D source, int binCount = 255)
    {
        Mat origMat = new Mat(source.height, source.width, CvType.CV_8UC3);
        Utils.texture2DToMat(source, origMat);
        Imgproc.cvtColor(origMat, origMat, Imgproc.COLOR_RGB2YUV);
        // A mask of all ones lets every pixel into the histogram, and channel 0 of the YUV image
        // is its Y channel.
        Mat wholeMaskMat = Mat.ones(origMat.rows(), origMat.cols(), CvType.CV_8UC1);

        return AnalyzeFragment(origMat, wholeMaskMat, binCount);
    }

    /// <summary>
    /// Returns false for an empty Mat or when every bin is zero. The deviation is the population
    /// form, divided by the count rather than by the count minus one.
    /// </summary>
    bool AnalyzeHistogram(Mat source, ref double stdDev, ref double mean, ref int bucketsWithinRange, ref double max, ref int nonZeroBucketCount, ref double totalValue)
    {
        int totalCount = source.cols() * source.rows();
        if (totalCount <= 0)
        {
            return false;
        }

        List<double> importantValues = new List<double>();
        for (int y = 0; y < source.rows(); ++y)
        {
            for (int x = 0; x < source.cols(); ++x)
            {
                double val = source.get(y, x)[0];
                if (val > max)
                {
                    max = val;
                }
                if (val > 0)
                {
                    importantValues.Add(val);
                    totalValue += val;
                }
            }
        }

        if (importantValues.Count > 0)
        {
            nonZeroBucketCount = importantValues.Count;
            double averageVal = importantValues.Average();

            double sumOfSquaresOfDifferences = importantValues.Select(val => (val - averageVal) * (val - averageVal)).Sum();
            double stdevVal = Math.Sqrt(sumOfSquaresOfDifferences / importantValues.Count);
            mean = averageVal;
            stdDev = stdevVal;

            int countWithinRange = 0;
            for (int idx = 0; idx < importantValues.Count; ++idx)
            {
                // A bin exactly one deviation from the mean counts as within range.
                if (Mathf.Abs((float)(importantValues[idx] - averageVal)) <= (float)stdDev)
                {
                    ++countWithinRange;
                }
            }
            bucketsWithinRange = countWithinRange;
            return true;
        }

        return false;
    }
}
