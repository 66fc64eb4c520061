// Stand-in for UnityEngine.UI.HorizontalLayoutGroup: lays children out in a row in Unity; here layout is not
// computed, so its layout passes do nothing.
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputVertical()
        {
        }

        public override void SetLayoutHorizontal()
        {
        }

        public override void SetLayoutVertical()
        {
        }
    }
}
