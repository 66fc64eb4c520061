using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Some device screens are larger than their assumed DPI.
/// Here we detect or fallback to a hard-coded value. This is then used as the multiplier for the drag threshold
/// inches value of 1/8" (0.125) or 1/16th" (0.0625).
/// 
/// Isn't the distance between two points along the screen the same in pixels no matter the pixel density of the screen?
/// No because at higher resolutions (higher dpi) it takes more pixels to produce a half inch like that line at 300dpi.
/// </summary>
public class DynamicDragThreshold : MonoBehaviour
{
    public EventSystem TargetEventSystem;
    /// <summary>
    /// Fallback dpi value for when it can't be detected.
    /// </summary>
    public float FallbackDPI = 300;
    public float EditorDPI = 96;
    public float DragThresholdInIn = 0.0625f;
    /// <summary>
    /// Minimum pixel that the drag threshold will be.
    /// </summary>
    public int MinimumDragThresholdInPixels = 5;
    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // Screen.dpi is 0 when the platform cannot report it.
        float dpi = (Screen.dpi != 0) ? Screen.dpi : FallbackDPI;
        // E.g. 0.0625 in at 300 dpi is 18.75, floored to 18 pixels; at 96 dpi it is 6.
        int dragThresholdPixels = Mathf.FloorToInt(DragThresholdInIn * dpi);
        // Never below MinimumDragThresholdInPixels.
        dragThresholdPixels = (dragThresholdPixels > MinimumDragThresholdInPixels) ? dragThresholdPixels : MinimumDragThresholdInPixels;

        // The pointer must move this many pixels before a drag begins.
        TargetEventSystem.pixelDragThreshold = dragThresholdPixels;
    }
}
