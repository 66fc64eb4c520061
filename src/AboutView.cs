/*
 * Shows the active service environment name in a text label each time this view is about to become
 * active, after the base view setup runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class AboutView : ViewController
{
    public Text EnvDisplay;

    public override void WillBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.WillBecomeActiveView(transitionDirection);

        EnvDisplay.text = "Environment: " + Singleton<ServiceConfiguration>.Instance.Environment;
    }
}
