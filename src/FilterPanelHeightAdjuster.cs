/*
 * Each LateUpdate sizes FilterPanelRT to FilterGridRT, capping the height at MaxHeightSmallScreen
 * when UIUtils.IsWideScreen is true. It rebuilds the grid layout only when the resulting size
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class FilterPanelHeightAdjuster : MonoBehaviour
{
    public RectTransform FilterPanelRT;
    public RectTransform FilterGridRT;

    public float MaxHeightSmallScreen = 250;

    private Vector2 newSize = Vector2.zero;
    private Vector2 lastSize = Vector2.zero;

    private void LateUpdate()
    {        
        newSize = FilterGridRT.sizeDelta;
        if (UIUtils.IsWideScreen())
        {
            newSize.y = Mathf.Min(FilterGridRT.sizeDelta.y, MaxHeightSmallScreen);
        }

        FilterPanelRT.sizeDelta = newSize;
        if (lastSize != newSize){
            LayoutRebuilder.ForceRebuildLayoutImmediate(FilterGridRT);
            lastSize = newSize;
        }
    }
}
