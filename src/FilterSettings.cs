using System;
using UnityEngine;

/// <summary>
/// The photo look a new room view starts with.
/// </summary>
[Serializable]
public class FilterSettings
{
    public float DefaultBrightness;
    public float DefaultWarmth;
    public float DefaultShadows;
    public float DefaultBrightnessCounters;
    public Color DefaultColorCounters = Color.white;
}
