/*
 * Holds a generated pattern texture, its thumbnail and size in centimetres.
 */
using UnityEngine;

public class SurfaceTreatmentPattern {
	public float WidthInCm;
	public float HeightInCm;
	public Texture2D Texture;
	public Texture2D Thumbnail;
}
