using UnityEngine;

/// <summary>
/// A part of a view that the view shows and hides (the room, counter, furniture and painting editors,
/// the filter panels), with an optional intro dialog shown the first times it appears.
/// </summary>
public class ViewComponent : MonoBehaviour
{
    public GameObject IntroDialogPrefab;

    // The component whose intro dialog showed last: it goes when that component's view is left.
    private static ViewComponent introShownBy;

    static ViewComponent()
    {
        ApplicationModel.OnApplicationStateTransition += (transition, pushedOntoStack, OnTransitionComplete) =>
        {
            if (introShownBy != null && transition.FromViewController != null && introShownBy.transform.IsChildOf(transition.FromViewController.transform))
            {
                ScreenIntroDialogController.DestroyCurrentDialog();
            }
        };
    }

    public void ShowComponent(bool immediate)
    {
        WillAppear(immediate);
        gameObject.SetActive(true);
    }

    public void HideComponent(bool immediate)
    {
        WillDisappear(immediate);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called before the component is shown; immediate is true when it appears without animation.
    /// </summary>
    protected virtual void WillAppear(bool immediate)
    {
    }

    /// <summary>
    /// Called before the component is hidden; the intro dialog it opened goes with it.
    /// </summary>
    protected virtual void WillDisappear(bool immediate)
    {
        ScreenIntroDialogController.DestroyCurrentDialog();
    }

    /// <summary>
    /// Shows the intro dialog of this component, unless it has been shown enough times already.
    /// It is keyed by the component's type, or a plain view panel's by its screen, and its localization
    /// terms are named after the key: IntroDialog/&lt;Key&gt;/Header and /Body.
    /// </summary>
    public void AttemptShowIntroDialog(Vector2? position = null)
    {
        if (IntroDialogPrefab == null)
        {
            return;
        }

        string screenKey = GetType() == typeof(ViewComponent) ? GetComponentInParent<ViewController>().ScreenName : GetType().Name;
        if (ScreenIntroDialogController.ShowDialog(IntroDialogPrefab, screenKey, "IntroDialog/" + screenKey + "/Header", "IntroDialog/" + screenKey + "/Body", position))
        {
            introShownBy = this;
        }
    }
}
