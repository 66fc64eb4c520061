// Stand-in for TouchScript.Gestures.TransformGesture: the transform gesture that src subclasses,
// overriding doOnePointTranslation and touchesEnded (all of it is in TransformGestureBase; the
// projection into the scene is not computed).
namespace TouchScript.Gestures
{
    public class TransformGesture : TransformGestureBase
    {
    }
}
