using System;
using UnityEngine;

/// <summary>
/// Base of the app's screens. ApplicationModel keeps the stack of transitions and raises
/// OnApplicationStateTransition; the views answer it here: the view left resigns and is hidden,
/// the view shown becomes active. A view left by going back is off the stack and is destroyed.
/// </summary>
public class ViewController : MonoBehaviour
{
    static ViewController()
    {
        ApplicationModel.OnApplicationStateTransition += PerformTransition;
    }

    private static void PerformTransition(ApplicationStateTransition transition, bool pushedOntoStack, Action OnTransitionComplete)
    {
        ViewController from = transition.FromViewController;
        ViewController to = transition.ToViewController;
        ApplicationStateTransition.ApplicationStateTransitionDirection direction = transition.Direction;

        if (from != null)
        {
            from.WillResignActiveView(direction);
        }
        if (to != null)
        {
            to.gameObject.SetActive(true);
            to.WillBecomeActiveView(direction);
        }
        if (from != null)
        {
            from.DidResignActiveView(direction);
            if (direction == ApplicationStateTransition.ApplicationStateTransitionDirection.BACK)
            {
                Destroy(from.gameObject);
            }
        }
        if (to != null)
        {
            to.DidBecomeActiveView(direction);
        }

        if (OnTransitionComplete != null)
        {
            OnTransitionComplete();
        }
    }

    /// <summary>
    /// Name of the screen, for the analytics: the view's name without Unity's "(Clone)".
    /// </summary>
    public string ScreenName
    {
        get { return name.Replace("(Clone)", string.Empty).Trim(); }
    }

    /// <summary>
    /// Called when the view is shown, before it is the current view.
    /// </summary>
    public virtual void WillBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// Called once the view is the current view. Subclasses register their listeners here.
    /// </summary>
    public virtual void DidBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
    }

    /// <summary>
    /// Called before another view replaces this one. Subclasses unregister their listeners here.
    /// </summary>
    public virtual void WillResignActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
    }

    /// <summary>
    /// Called once another view has replaced this one: the view is hidden.
    /// </summary>
    public virtual void DidResignActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        gameObject.SetActive(false);
    }

    public virtual void TransitionBack()
    {
        ApplicationModel.Instance.TransitionBack();
    }

    /// <summary>
    /// Shows a new view made from the prefab; going back returns to this one.
    /// </summary>
    public void TransitionToNewView(GameObject viewPrefab)
    {
        TransitionTo(viewPrefab, true);
    }

    /// <summary>
    /// Shows a new view made from the prefab in place of this one, which is destroyed:
    /// going back skips it.
    /// </summary>
    public void TransitionToNewViewAndDie(GameObject viewPrefab)
    {
        TransitionTo(viewPrefab, false);
        Destroy(gameObject);
    }

    private void TransitionTo(GameObject viewPrefab, bool pushOntoStack)
    {
        ViewController newView = ApplicationModel.Instance.CreateViewController(viewPrefab);
        ApplicationModel.Instance.Transition(new ApplicationStateTransition
        {
            FromViewController = this,
            ToViewController = newView,
            Direction = ApplicationStateTransition.ApplicationStateTransitionDirection.FORWARD,
            PushOntoStack = pushOntoStack
        });
    }
}
