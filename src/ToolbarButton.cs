/*
 * A button that, when Select is called, raises its instance event with its configured tool type.
 * It does nothing when no listener is attached.
 */
using UnityEngine;

public class ToolbarButton : MonoBehaviour
{
	public ProjectEditorSettings.ToolType ButtonToolType;

    public delegate void ToolbarButtonSelectedDelegate (ProjectEditorSettings.ToolType toolType);
    public event ToolbarButtonSelectedDelegate OnToolbarButtonSelected;

    public void Select()
    {
        if (OnToolbarButtonSelected != null)
        {
            OnToolbarButtonSelected(this.ButtonToolType);
        }
    }
}
