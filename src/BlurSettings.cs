/*
 * Holds blur parameters by value and offers two ready-made presets, one for lighting contribution
 * and one for flood fill; both presets leave IsBilateral false and run a single repetition.
 */
using UnityEngine;

public struct BlurSettings {
	public static BlurSettings DefaultLightingContributionBlurSettings {
		get {
			BlurSettings ret = new BlurSettings();
			ret.IsBilateral = false;
			ret.BilateralDistance = 0;
			ret.SigmaColor = 0;
			ret.SigmaDistance = 0;
			ret.BlurRGB = true;
			//end bilateral
			ret.KernalSize = 20;
			ret.DownscalePercent = 47;
			ret.NumReps = 1;
			return ret;
		}
	}
	
	public static BlurSettings DefaultFloodFillBlurSettings {
		get {
			BlurSettings ret = new BlurSettings();
			ret.IsBilateral = false;
			// The bilateral values are filled in here even though IsBilateral is false.
			ret.BilateralDistance = 9;
			ret.SigmaColor = 199f;
			ret.SigmaDistance = 200f;
			ret.BlurRGB = true;
			//end bilateral
			ret.KernalSize = 10;
			ret.DownscalePercent = 67;
			ret.NumReps = 1;
			return ret;
		}
	}

	public bool IsBilateral;
	public int KernalSize;
	public float DownscalePercent;
	public int NumReps;

	public bool BlurRGB;
	public int BilateralDistance;
	public float SigmaColor;
	public float SigmaDistance;

	public override string ToString ()
	{
		// Only the kernel, downscale, repetition and RGB fields are printed; the bilateral fields
		// are left out.
		return string.Format ("[BlurSettings] Kernal: " + KernalSize + "; Downscale: " + DownscalePercent + "; NumReps: " + NumReps + "; InRGB: " + BlurRGB);
	}
}
