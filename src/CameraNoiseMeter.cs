using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how much the phone shakes while the camera waits to take a still photo; a photo is taken
/// once the noise is below MaxNoise.
/// </summary>
public class CameraNoiseMeter : MonoBehaviour
{
    [SerializeField]
    private float maxNoise = 0.05f;

    public Slider Meter;

    public float MaxNoise
    {
        get { return maxNoise; }
    }

    public void UpdateMeter(float noise)
    {
        Meter.value = Mathf.Clamp(Mathf.Abs(noise) / (2f * maxNoise), 0f, 1f);
    }
}
