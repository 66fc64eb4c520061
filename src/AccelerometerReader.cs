using System;
using UnityEngine;

/// <summary>
/// Reads the accelerometer for the camera panel: a smoothed gravity vector gives the camera's
/// orientation, and how far the latest reading strays from it is the shake (noise) level.
/// </summary>
public class AccelerometerReader : MonoBehaviour
{
    // Share of a new reading in the smoothed gravity vector
    private const float Smoothing = 0.2f;

    private Vector3 gravity;
    private float noiseLevel;

    public Quaternion CurrentCameraOrientation
    {
        get { return OrientationForAttitude(new Vector3(gravity.x, -gravity.y, -gravity.z)); }
    }

    public float NoiseLevel
    {
        get { return noiseLevel; }
    }

    public void Init()
    {
        gravity = Input.acceleration;
        noiseLevel = 0f;
    }

    void Update()
    {
        Vector3 reading = Input.acceleration;
        noiseLevel = (reading - gravity).magnitude;
        gravity = Vector3.Lerp(gravity, reading, Smoothing);
    }

    /// <summary>
    /// The rotation that turns the up axis onto the attitude vector (as setting transform.up does).
    /// </summary>
    private static Quaternion OrientationForAttitude(Vector3 attitude)
    {
        if (attitude.sqrMagnitude < 1e-8f)
        {
            return Quaternion.identity;
        }
        Vector3 a = attitude.normalized;
        // The axis is up x a = (a.z, 0, -a.x)
        float axisLength = Mathf.Sqrt(a.z * a.z + a.x * a.x);
        if (axisLength < 1e-6f)
        {
            return a.y > 0 ? Quaternion.identity : Quaternion.AngleAxis(180f, new Vector3(1f, 0f, 0f));
        }
        float angle = (float)Math.Acos(Mathf.Clamp(a.y, -1f, 1f)) * Mathf.Rad2Deg;
        return Quaternion.AngleAxis(angle, new Vector3(a.z / axisLength, 0f, -a.x / axisLength));
    }
}
