/*
 * A screen controller that exposes a material tray and adds nothing to activation beyond the base
 * ViewController.
 */
using UnityEngine;

public class MaterialSelectionView : ViewController
{

    public MaterialTray SelectionTool;
    public override void WillBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.WillBecomeActiveView(transitionDirection);
    }
}
