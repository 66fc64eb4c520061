/*
 * Serializable settings holding the shape prefabs and the default and minimum counter sizes, each
 * written in inches and stored in cm.
 */
using System;
using UnityEngine;

[Serializable]
public class CounterSettings
{
    public GameObject RectangularCounterPrefab;
    public GameObject RoundEdgeCounterPrefab;
    public GameObject WaterfallCounterPrefab;
    public GameObject LShapeCounterPrefab;

	/// <summary>
	/// 6 × 12 × 2.54 = 182.88 cm wide; depth is 63.5 cm and thickness 3.81 cm.
	/// </summary>
	public float DefaultCounterWidth = 6f * 12f * CM_PER_INCHES;
	public float DefaultCounterDepth = 25f * CM_PER_INCHES;
	public float DefaultCounterThickness = 1.5f * CM_PER_INCHES;
    public float DefaultCounterBaseInset = 3f * CM_PER_INCHES;
    public float MinCounterWidth = 3.0f * 12f * CM_PER_INCHES;
    public float MinCounterDepth = 18.75f * CM_PER_INCHES;
    public float DefaultCounterHeight = 3f * 12f * CM_PER_INCHES;
    public float WallSnapDistance = 25f;
    public float RotationDeltaMultiplier = 0.5f;
    public float DistanceFromCameraForInitialAdd = 225f;

    /// <summary>
    /// This is a const, so the field initializers above can use it even though it is declared after
    /// them.
    /// </summary>
    private const float CM_PER_INCHES = 2.54f;
    public bool TakeRoomScaleIntoAccount = false;
    /// <summary>
    /// Pairs a counter type with a Vector3 scale ratio.
    /// </summary>
    [Serializable]
    public struct CounterTypeToDefaultScaleRatio
    {
        public CounterConstants.CounterType Type;
        public Vector3 Ratio;
    }
    public bool NewCounterBaseOn = false;

    public float RoomGridAlpha = 0f;
}
