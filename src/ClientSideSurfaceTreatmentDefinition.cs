/*
 * Serializable settings read by ClientSideOnlySurfaceTreatments, where id becomes the id suffix
 * and friendly name, and the two min/max points become the random width and length percent ranges.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OpenCVForUnity;

[Serializable]
public class ClientSideSurfaceTreatmentDefinition {
	public string id;
	public string color;
	public string usageString;
	public string suitability;
	public List<Point> sizes;
	public Point widthMinMaxPercent;
	public Point heightMinMaxPercent;

	public bool isFixedGridWidth;
	public bool isFixedGridHeight;

	public bool allowFlipping;
    public List<ClientSurfaceTreatmentVariationConfig> surfaceVariations;

	public ClientSideSurfaceTreatmentDefinition () {
	}
}

/// <summary>
/// Each variation supplies a source texture and its texture and tile sizes in centimetres.
/// </summary>
[Serializable]
public class ClientSurfaceTreatmentVariationConfig {
	public Texture2D sourceTexture;
	public OpenCVForUnity.Size textureSizeInCm;
	public OpenCVForUnity.Size tileSizeInCm;
}
