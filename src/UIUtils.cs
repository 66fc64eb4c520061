using UnityEngine;

/// <summary>
/// Screen helpers for the layouts.
/// </summary>
public static class UIUtils
{
    // Screens longer than 3:2 (phones) get the compact layouts; 4:3 tablets do not
    private const float WideScreenAspect = 1.5f;

    public static bool IsWideScreen()
    {
        float longSide = Mathf.Max(Screen.width, Screen.height);
        float shortSide = Mathf.Min(Screen.width, Screen.height);
        return shortSide > 0 && longSide / shortSide > WideScreenAspect;
    }
}
