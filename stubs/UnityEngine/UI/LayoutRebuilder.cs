// Stand-in for UnityEngine.UI.LayoutRebuilder: layout is not computed, so an immediate rebuild
// changes nothing.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
