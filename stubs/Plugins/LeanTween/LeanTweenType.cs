// Stand-in for LeanTweenType: the easing curves src asks for.
public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeOutQuad,
    easeInOutQuad
}
