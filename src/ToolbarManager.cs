/*
 * Relays tool selections from child ToolbarButtons to one static event. Handlers are attached in
 * Start and removed in OnDestroy, and both calls cover only the buttons found as children at that
 * moment.
 */
using UnityEngine;

public class ToolbarManager : MonoBehaviour
{
    public delegate void ToolSelectedDelegate (ProjectEditorSettings.ToolType toolType);
    public static event ToolSelectedDelegate OnToolSelected;

    // Use this for initialization
	void Start ()
    {
        // The default overload skips inactive children, so buttons that are inactive at Start
        // never get relayed.
        ToolbarButton[] toolbarButtons = GetComponentsInChildren<ToolbarButton>();
        foreach (ToolbarButton button in toolbarButtons)
        {
            button.OnToolbarButtonSelected += HandleToolbarButtonSelected;
        }
    }

    void OnDestroy ()
    {
        ToolbarButton[] toolbarButtons = GetComponentsInChildren<ToolbarButton>();
        foreach (ToolbarButton button in toolbarButtons)
        {
            button.OnToolbarButtonSelected -= HandleToolbarButtonSelected;
        }
    }

    public void HandleToolbarButtonSelected(ProjectEditorSettings.ToolType toolType)
    {
        // The event is static, so listeners outlive any single manager and must remove themselves.
        if (ToolbarManager.OnToolSelected != null)
        {
            ToolbarManager.OnToolSelected(toolType);
        }
    }
}
