// Stand-in for UnityEngine.UI.ContentSizeFitter: would resize its RectTransform to the content;
// layout is not computed, so it only exists to be found and enabled or disabled.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
    }
}
