// Stand-in for UnityEngine.UI.MaskableGraphic: a Graphic that masks could clip (no masking here).
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
