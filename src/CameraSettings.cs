/*
 * Serializable camera options: default field of view, a camera-roll photo flag and a count of help
 * displays.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraSettings
{
    public float DefaultFOV = 55;

    public bool IsPhotoFromCameraRoll;

    public int NumberOfTimesDisplayedCameraRollHelp;
}
