/*
 * Connects views to the help overlay. Each view owns an instance holding the prefab it wants
 * shown, while the four callbacks are static multicast delegates shared by every instance. An
 * overlay subscribes with RegisterHelpCallbacks. A view then calls one of the Execute methods,
 * which passes its prefab to every subscriber, or does nothing when there is none.
 */
using UnityEngine;

public class HelpRequestCoordinator
{
    // Placeholder for serialized help panel in editor
    // in runtime we will use the prefab that gets registered below
    private GameObject HelpPanel;

    // action/function pointers that can be used by all clients
    public static System.Action<GameObject, RectTransform[], int> OnHelpAction;
    /// <summary>
    /// These are static, so subscriptions are global, and every subscriber runs on each request.
    /// </summary>
    public static System.Action OnHelpOffAction;
    public static System.Action<GameObject, RectTransform[], int> OnBecomeActiveHelpAction;
    public static System.Action<GameObject> OnResignActiveHelpAction;

    private bool isSequenceHelpPanel;

    public static void RegisterHelpCallbacks(System.Action<GameObject, RectTransform[], int> helpOnAction,
                                              System.Action helpOffAction,
                                              System.Action<GameObject, RectTransform[], int> helpBecomeActiveAction,
                                              System.Action<GameObject> helpResignActiveAction)
    {
        // Each += adds another entry, so registering the same methods twice makes them run twice
        // until they are deregistered twice.
        OnHelpAction += helpOnAction;
        OnHelpOffAction += helpOffAction;
        OnBecomeActiveHelpAction += helpBecomeActiveAction;
        OnResignActiveHelpAction += helpResignActiveAction;
    }

    public static void DeregisterHelpCallbacks(System.Action<GameObject, RectTransform[], int> helpOnAction,
                                          System.Action helpOffAction,
                                          System.Action<GameObject, RectTransform[], int> helpBecomeActiveAction,
                                          System.Action<GameObject> helpResignActiveAction)
    {
        OnHelpAction -= helpOnAction;
        OnHelpOffAction -= helpOffAction;
        OnBecomeActiveHelpAction -= helpBecomeActiveAction;
        OnResignActiveHelpAction -= helpResignActiveAction;
    }

    /// <summary>
    /// RegisterHelpClient and SetHelpPanel both overwrite the same field, so the last call decides
    /// which prefab is sent.
    /// </summary>
    public void RegisterHelpClient(GameObject helpPanelPrefab)
    {
        HelpPanel = helpPanelPrefab;
    }

    public void SetHelpPanel(GameObject helpPanel)
    {
        HelpPanel = helpPanel;
    }

    /// <summary>
    /// True sends the prefab, targets and starting step to the on callback. False calls the off
    /// callback and ignores the targets and step.
    /// </summary>
    public void ExecuteHelpRequest(bool value, RectTransform[] HelpRectTransformTargets, int targetStep = 0)
    {
        if (value == true)
        {
            if (OnHelpAction != null)
            {
                OnHelpAction(HelpPanel, HelpRectTransformTargets, targetStep);
            }
        }
        else
        {
            if(OnHelpOffAction != null)
            {
                OnHelpOffAction();
            }
        }
    }

    public void ExecuteBecomeActiveHelpRequest(RectTransform[] HelpRectTransformTargets, int targetStep = 0)
    {
        if (OnBecomeActiveHelpAction != null)
        {
            OnBecomeActiveHelpAction(HelpPanel, HelpRectTransformTargets, targetStep);
        }
    }

    public void ExecuteResignActiveHelpRequest()
    {
        if (OnResignActiveHelpAction != null)
        {
            OnResignActiveHelpAction(HelpPanel);
        }
    }


}
