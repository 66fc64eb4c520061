// Stand-in for UnityEngine.UI.VerticalLayoutGroup: lays children out in a column in Unity; here layout is not
// computed, so its layout passes do nothing.
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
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
