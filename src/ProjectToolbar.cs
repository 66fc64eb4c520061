using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The project editor's top toolbar: its toggles show the current mode (editing the room or
/// decorating it), and it tells the context toolbars when the user hides or shows the toolbars.
/// </summary>
public class ProjectToolbar : MonoBehaviour
{
    public static event Action OnHideToolbars;
    public static event Action OnShowToolbars;

    public Toggle EditRoomToggle;
    public Toggle DecorateToggle;

    public void Setup(ProjectView.ProjectViewMode mode)
    {
        SetToggleValueWithoutFiringEvent(EditRoomToggle, mode == ProjectView.ProjectViewMode.EditingRoom);
        SetToggleValueWithoutFiringEvent(DecorateToggle, mode != ProjectView.ProjectViewMode.EditingRoom && mode != ProjectView.ProjectViewMode.None);
    }

    // Called when the user presses the hide-toolbars button
    public void HideToolbarsPressed()
    {
        if (OnHideToolbars != null)
        {
            OnHideToolbars();
        }
    }

    // Called when the user releases the hide-toolbars button
    public void ShowToolbarsPressed()
    {
        if (OnShowToolbars != null)
        {
            OnShowToolbars();
        }
    }

    /// <summary>
    /// Change the Toggle value without calling back the ProjectView, which is what set the mode
    /// </summary>
    private static void SetToggleValueWithoutFiringEvent(Toggle toggle, bool value)
    {
        toggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.Off);
        toggle.isOn = value;
        toggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
    }
}
