/*
 * A serializable record that ties one surface-treatment key to a list of labels and a list of
 * float sizes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Draw Material Details
/// </summary>
[System.Serializable]
public class MaterialDetailsTableSettings
{
    public enum SurfaceTreatmentVariationsKeys
    {
        Default,
        Carpet,
        Wallpaper,
        Arearug,
        Wallart,
        Cybefen
    }
    public MaterialDetailsTableSettings.SurfaceTreatmentVariationsKeys Key;
    public List<string> Labels;
    public List<float> Sizes;
}
