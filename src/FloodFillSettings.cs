using System;
using System.Linq;
using OpenCVForUnity;
using UnityEngine;

[Serializable]
public class FloodFillSettings
{
	/// <summary>
	/// If true it will use difference from "seed" pixel.
	/// Otherwise it will use the difference the floodfill converges on.
	/// </summary>
	public bool FixedRange = true;
	public Scalar FillDeltaLow;
	public Scalar FillDeltaHigh;
	public Scalar ValidationDeltaLow;
	public Scalar ValidationDeltaHigh;

	private const float MIN_VALUE_SENSITIVITY = 1f;
    private const float MAX_VALUE_SENSITIVITY = 60f;

	private const float MIN_COLOR_SENSITIVITY = 1f;
    private const float MAX_COLOR_SENSITIVITY = 20f;

	/// <summary>
	/// Generates the settings for sensitivity value.
	/// Works such that sensitivity if fed into (MIN + (MAX - MIN) * sensitivity) to find the deltaValue.
	/// This function will find deltaColor and deltaValue based on this logic.
	/// </summary>
	/// <returns>The settings for sensitivity value.</returns>
	/// <param name="val">Normalized value to reduce settings to.</param>
	public static FloodFillSettings GenerateSettingsForSensitivityValue(float val)
	{
		// Maps a normalized val onto each range with no clamping, e.g. 0.5 gives deltaVal 30.5 and
		// deltaHue 10.5; values outside 0..1 go past MIN/MAX.
		float deltaVal = MIN_VALUE_SENSITIVITY + ((MAX_VALUE_SENSITIVITY - MIN_VALUE_SENSITIVITY) * val);
		float deltaHue = MIN_COLOR_SENSITIVITY + ((MAX_COLOR_SENSITIVITY - MIN_COLOR_SENSITIVITY) * val);
		
		FloodFillSettings ret = new FloodFillSettings();
		// The first channel takes the value delta and the other two the color delta.
		ret.FillDeltaLow = new Scalar(deltaVal, deltaHue, deltaHue);
		ret.FillDeltaHigh = new Scalar(deltaVal, deltaHue, deltaHue);
		// Validation deltas span the full 0..255 byte range on every channel.
		ret.ValidationDeltaLow = new Scalar(255, 255, 255);
		ret.ValidationDeltaHigh = new Scalar(255, 255, 255);

		return ret;
	}
}
