using UnityEngine;

/// <summary>
/// A view that stays in place, still shown, when another view opens over it; it only stops taking
/// input until it is the current view again. Going back from it hides it as usual.
/// </summary>
public class StayInPlaceViewController : ViewController
{
    private CanvasGroup myCanvasGroup;
    protected CanvasGroup MyCanvasGroup
    {
        get
        {
            if (myCanvasGroup == null)
            {
                myCanvasGroup = GetComponent<CanvasGroup>();
                if (myCanvasGroup == null)
                {
                    myCanvasGroup = gameObject.AddComponent<CanvasGroup>();
                }
            }
            return myCanvasGroup;
        }
    }

    public override void WillBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.WillBecomeActiveView(transitionDirection);
        MyCanvasGroup.blocksRaycasts = false;
    }

    public override void DidBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.DidBecomeActiveView(transitionDirection);
        MyCanvasGroup.blocksRaycasts = true;
    }

    public override void WillResignActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.WillResignActiveView(transitionDirection);
        MyCanvasGroup.blocksRaycasts = false;
    }

    public override void DidResignActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        if (transitionDirection == ApplicationStateTransition.ApplicationStateTransitionDirection.BACK)
        {
            base.DidResignActiveView(transitionDirection);
        }
    }
}
