// Stand-in for EnhancedUI.EnhancedScroller.EnhancedScrollerCellView: base of the scroller's cell
// components (src's subclasses use only MonoBehaviour's members).
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScrollerCellView : MonoBehaviour
    {
    }
}
