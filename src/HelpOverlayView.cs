/*
 * Hosts the single on-screen help panel. It subscribes its callbacks with the static
 * HelpRequestCoordinator and gives each view's coordinator the prefab that view should show. When
 * a view asks for help, the prefab is instantiated under this object and pointed at that view's
 * target rects. Whether help is on is stored in ProjectEditor's DefaultHelpSettings.IsHelpOn: the
 * on and off callbacks set it, and the become-active and sequence handlers read it. Step events
 * from editing tools are passed to the current panel's SequenceHelpPanel, so they do nothing when
 * no panel exists.
 */
using UnityEngine;

public class HelpOverlayView : MonoBehaviour
{
    public GameObject HomeHelpPanel;
    public GameObject NewProjectHelpPanel;
    public GameObject MyWorkshopViewHelpPanel;
    public GameObject MaterialBrowserHelpPanel;
    public GameObject MyMaterialBrowserHelpPanel;
    public GameObject FilterHelpPanel;
    public GameObject CounterHelpPanel;
    public GameObject TileHelpPanel;
    public GameObject RoomEditorComboHelpPanel;
    public GameObject FurnitureHelpPanel;

    /// <summary>
    /// The one instantiated panel, or null. Each new creation destroys the previous panel first.
    /// </summary>
    private GameObject currentHelpPanel;

    void OnEnable()
    {
        // Subscribes to the static coordinator callbacks. Each RegisterHelpClient call sets which
        // prefab that view's coordinator sends back with its requests. The material and design
        // browsers share one prefab.
        HelpRequestCoordinator.RegisterHelpCallbacks(HelpPanelOn, HelpPanelOff, HelpPanelBecomeActive, HelpPanelResignActive);
        ProjectsView.HelpRequestManager.RegisterHelpClient(HomeHelpPanel);
        NewProjectView.HelpRequestManager.RegisterHelpClient(NewProjectHelpPanel);
        MyWorkshopView.HelpRequestManager.RegisterHelpClient(MyWorkshopViewHelpPanel);
        PagedMaterialBrowserView.HelpRequestManager.RegisterHelpClient(MaterialBrowserHelpPanel);
        PagedDesignBrowserView.HelpRequestManager.RegisterHelpClient(MaterialBrowserHelpPanel);
        MyMaterialsBrowserView.HelpRequestManager.RegisterHelpClient(MyMaterialBrowserHelpPanel);
        FilterEditorViewComponent.HelpRequestManager.RegisterHelpClient(FilterHelpPanel);

        // Tools report progress as a step index. All affirmation events share one handler, and
        // only GridEditUIControls can jump to a step.
        ProjectView.OnSequenceCounterHelpAffirmation += OnSequenceHelpAffirmation;
        ProjectView.OnSequenceTileHelpAffirmation += OnSequenceHelpAffirmation;
        ProductSelectionButton.OnSequenceTileHelpAffirmation += OnSequenceHelpAffirmation;
        PaintingToolbar.OnSequenceTileHelpAffirmation += OnSequenceHelpAffirmation;
        RoomViewPainter.OnSequenceTileHelpAffirmation += OnSequenceHelpAffirmation;
        FurnitureSelectionButton.OnSequenceTileHelpAffirmation += OnSequenceHelpAffirmation;
        GridEditUIControls.OnSequenceRoomEditorHelpAffirmation += OnSequenceHelpAffirmation;
        ImageQuadEditor.OnSequenceRoomEditorHelpAffirmation += OnSequenceHelpAffirmation;
        GridEditUIControls.OnSequenceRoomEditorHelpJump += OnSequenceHelpJump;
    }

    /// <summary>
    /// Shows the affirmation for the given step only while help is on and a panel exists. A panel
    /// without a SequenceHelpPanel is logged as an error.
    /// </summary>
    void OnSequenceHelpAffirmation(int step)
    {
        if (Singleton<ProjectEditor>.Instance.Settings.DefaultHelpSettings.IsHelpOn == false)
        {
            return;
        }

        if (currentHelpPanel != null)
        {
            SequenceHelpPanel helpPanel = currentHelpPanel.GetComponent<SequenceHelpPanel>();
            if (helpPanel != null)
            {
                helpPanel.ShowCurrentStepAffirmation(step);
            }
            else
            {
                Debug.LogError("No sequence help panel found for " + currentHelpPanel);
            }
        }
    }

    /// <summary>
    /// Makes the same checks as OnSequenceHelpAffirmation, but moves the sequence to the given
    /// step.
    /// </summary>
    void OnSequenceHelpJump(int step)
    {
        if (Singleton<ProjectEditor>.Instance.Settings.DefaultHelpSettings.IsHelpOn == false)
        {
            return;
        }

        if (currentHelpPanel != null)
        {
            SequenceHelpPanel helpPanel = currentHelpPanel.GetComponent<SequenceHelpPanel>();
            if (helpPanel != null)
            {
                helpPanel.ShowStep(step);
            }
            else
            {
                Debug.LogError("No sequence help panel found for " + currentHelpPanel);
            }
        }
    }
    /// <summary>
    /// Removal only works with the same methods that were added, which is why OnEnable and this
    /// method pass identical method groups.
    /// </summary>
    void OnDisable()
    {
        HelpRequestCoordinator.DeregisterHelpCallbacks(HelpPanelOn, HelpPanelOff, HelpPanelBecomeActive, HelpPanelResignActive);

        ProjectView.OnSequenceCounterHelpAffirmation -= OnSequenceHelpAffirmation;
        ProjectView.OnSequenceTileHelpAffirmation -= OnSequenceHelpAffirmation;
        ProductSelectionButton.OnSequenceTileHelpAffirmation -= OnSequenceHelpAffirmation;
        PaintingToolbar.OnSequenceTileHelpAffirmation -= OnSequenceHelpAffirmation;
        RoomViewPainter.OnSequenceTileHelpAffirmation -= OnSequenceHelpAffirmation;
        FurnitureSelectionButton.OnSequenceTileHelpAffirmation -= OnSequenceHelpAffirmation;
        GridEditUIControls.OnSequenceRoomEditorHelpAffirmation -= OnSequenceHelpAffirmation;
        ImageQuadEditor.OnSequenceRoomEditorHelpAffirmation -= OnSequenceHelpAffirmation;
        GridEditUIControls.OnSequenceRoomEditorHelpJump -= OnSequenceHelpJump;
    }

    private void DestroyCurrentHelpPanel()
    {
        if(currentHelpPanel != null)
        {
            Destroy(currentHelpPanel);
            currentHelpPanel = null;
        }
    }

    /// <summary>
    /// Returns the new panel, which is also stored in currentHelpPanel.
    /// </summary>
    private GameObject CreateHelpPanelFromPrefab(GameObject helpPanelPrefab, RectTransform[] HelpRectTransformTargets, int targetStep)
    {
        // replaces existing help panel (if any)
        DestroyCurrentHelpPanel();

        // instantiate anew
        currentHelpPanel = Instantiate(helpPanelPrefab);
        // worldPositionStays false keeps the prefab's local layout, and zero offsets put its edges
        // exactly on its anchors inside this overlay.
        currentHelpPanel.transform.SetParent(transform, false);
        currentHelpPanel.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        currentHelpPanel.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        // in case of any funky rotation set up on original prefab
        currentHelpPanel.transform.localRotation = Quaternion.identity;
        currentHelpPanel.transform.localScale = Vector3.one;
        currentHelpPanel.gameObject.SetActive(true);

        // should be active on the help overlay view but just in case
        foreach (Transform child in currentHelpPanel.transform)
        {
            child.gameObject.SetActive(true);
        }

        // receive targets for this help panel
        HelpPanels helpPanels = currentHelpPanel.GetComponent<HelpPanels>();
        if (helpPanels != null)
        {
            helpPanels.UpdateAllHelpPanels(HelpRectTransformTargets);
        }
        else
        {
            SequenceHelpPanel sequenceHelpPanel = currentHelpPanel.GetComponent<SequenceHelpPanel>();
            if(sequenceHelpPanel != null)
            {
                sequenceHelpPanel.UpdateAllHelpPanels(HelpRectTransformTargets);
                sequenceHelpPanel.Reset(targetStep);
            }
            else
            {
                Debug.LogError("No SequenceHelpPanel found in " + currentHelpPanel.name);
            }
        }

        return currentHelpPanel;
    }

    /// <summary>
    /// An explicit help request always builds the panel and turns the shared help flag on.
    /// </summary>
    private void HelpPanelOn(GameObject helpPanelPrefab, RectTransform[] HelpRectTransformTargets, int targetStep)
    {
        CreateHelpPanelFromPrefab(helpPanelPrefab, HelpRectTransformTargets, targetStep);

        Singleton<ProjectEditor>.Instance.Settings.DefaultHelpSettings.IsHelpOn = true;
    }

    /// <summary>
    /// Leaves the help flag as it is, so switching views never turns help on.
    /// </summary>
    private void HelpPanelBecomeActive(GameObject helpPanelPrefab, RectTransform[] HelpRectTransformTargets, int targetStep)
    {
        // only create help for this panel if help was already on
        if (Singleton<ProjectEditor>.Instance.Settings.DefaultHelpSettings.IsHelpOn)
        {
            CreateHelpPanelFromPrefab(helpPanelPrefab, HelpRectTransformTargets, targetStep);
        }
    }

    /// <summary>
    /// Destroys the panel but leaves IsHelpOn set, so the next view to become active shows its own
    /// help again.
    /// </summary>
    private void HelpPanelResignActive(GameObject helpPanel)
    {
        // although the help panel may have persisted across tab navigation
        // for better performance - it should vanish from view
        DestroyCurrentHelpPanel();
    }

    /// <summary>
    /// Registered as the coordinator's off callback. Clearing the shared flag means views that
    /// become active later show no help.
    /// </summary>
    private void HelpPanelOff()
    {
        DestroyCurrentHelpPanel();

        Singleton<ProjectEditor>.Instance.Settings.DefaultHelpSettings.IsHelpOn = false;
    }

    /// <summary>
    /// Same effect as the parameterless overload; the panel argument is not used.
    /// </summary>
    private void HelpPanelOff(GameObject helpPanel)
    {
        DestroyCurrentHelpPanel();

        Singleton<ProjectEditor>.Instance.Settings.DefaultHelpSettings.IsHelpOn = false;
    }

    /// <summary>
    /// Public way to get the same result as HelpPanelOff without going through the coordinator.
    /// </summary>
    public void TurnHelpOff()
    {
        DestroyCurrentHelpPanel();

        Singleton<ProjectEditor>.Instance.Settings.DefaultHelpSettings.IsHelpOn = false;
    }
}
