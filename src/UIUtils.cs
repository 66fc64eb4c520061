using UnityEngine;

/// <summary>
/// Screen-shape helpers for laying out the UI
/// </summary>
public static class UIUtils
{
    /// <summary>
    /// True on screens longer than 3:2 (phones), whose layouts are squeezed; false on tablets
    /// </summary>
    public static bool IsWideScreen()
    {
        float longSide = Mathf.Max(Screen.width, Screen.height);
        float shortSide = Mathf.Min(Screen.width, Screen.height);
        return shortSide > 0 && longSide / shortSide > 1.5f;
    }
}
