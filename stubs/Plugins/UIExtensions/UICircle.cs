// Stand-in for UnityEngine.UI.Extensions.UICircle (the older API with a lowercase thickness field):
// a UI graphic drawing a ring. Nothing is drawn; the thickness is kept.
namespace UnityEngine.UI.Extensions
{
    public class UICircle : MaskableGraphic
    {
        public float thickness = 5f;
    }
}
