// Stand-in for UnityEngine.UI.LayoutUtility: a rough preferred size of a layout element. An enabled
// LayoutElement's preferred size wins when set; otherwise a Text's estimated height (vertical
// axis), else 0.
namespace UnityEngine.UI
{
    public static class LayoutUtility
    {
        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            LayoutElement element = rect.GetComponent<LayoutElement>();
            if (element != null && element.enabled)
            {
                float preferred = axis == 0 ? element.preferredWidth : element.preferredHeight;
                if (preferred >= 0f)
                {
                    return preferred;
                }
            }
            if (axis == 1)
            {
                Text text = rect.GetComponent<Text>();
                if (text != null && text.enabled)
                {
                    return text.preferredHeight;
                }
            }
            return 0f;
        }
    }
}
