using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// To order steps, set their Order value in the AnalysisStep struct.
/// For example, AnalysisStep s0, s1, s2 -- to order these steps, set s0.Order = 0, s1.Order = 1, s2.Order = 2
/// </summary>
[System.Serializable]
public class RoomPhotoAnalysisConfig
{

    //values
    public float RescaleSize = 0.25f;

    //contrast and brightness are handled together
    public int EarlyBlurKernal;
    public int FinalBlurKernal;
    public float BrightnessContrastAlpha = 1.0f;
    public float BrightnessContrastBeta;

    public float CannyThreshold1 = 50;
    public float CannyThreshold2 = 10;
    public int CannyAperture = 5;

    public int MaxNumLinesForSeams = 30;

    public float Rho = 1;
    public float Theta = 0.0174532925f;
    public int Theshold = 100;
    public float MinLineLength = 50;
    public float MaxGapToCombine = 50;

    public int PosterizeLevels = 8;
    public int PosterizeAttempts = 5;

    public bool DrawSeams = true;

    public List<AnalysisStep> OpsList;

    public enum AnalysisOperationType
    {
        /// <summary>
        /// A default AnalysisStep has Op None, because None is 0.
        /// </summary>
        None = 0,
        Downscale,
        Upscale,
        EarlyBlur,
        FinalBlur,
        Posterize,
        Grayscale,
        GlobalContrastBrightness,
        HistorgramEqualize,
    };


    [System.Serializable]
    public struct AnalysisStep
    {
        /// <summary>
        /// Only relative values matter; gaps and negative values sort fine.
        /// </summary>
        public int Order;
        public AnalysisOperationType Op;
    }

    /// <summary>
    /// Sorts OpsList in place on every read. List.Sort is unstable, so steps with equal Order have
    /// no guaranteed sequence. OpsList must not be null.
    /// </summary>
    public List<AnalysisStep> OrderedSteps
    {
        get
        {
            if (OpsList.Count > 0)
            {
                OpsList.Sort(delegate(AnalysisStep a, AnalysisStep b) {
                    return a.Order.CompareTo(b.Order);
                });
            }

            return OpsList;
        }
    }
}
