/*
 * A toolbar tool that needs no setup when instantiated and destroys the given object when removed.
 */
using UnityEngine;

public class ToolbarBrushTool : ToolbarTool
{
    public override void DestroyTool(GameObject tool)
    {
        Destroy(tool);
    }

    public override void InstantiateTool(GameObject tool)
    {
    }
}
