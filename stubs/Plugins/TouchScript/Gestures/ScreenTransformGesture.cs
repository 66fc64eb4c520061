// Stand-in for TouchScript.Gestures.ScreenTransformGesture: a transform gesture whose deltas are in
// screen pixels (all of it is in TransformGestureBase).
namespace TouchScript.Gestures
{
    public class ScreenTransformGesture : TransformGestureBase
    {
    }
}
