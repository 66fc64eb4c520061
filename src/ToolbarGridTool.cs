/*
 * A toolbar tool with no instantiation setup that destroys the given object on removal.
 */
using UnityEngine;

public class ToolbarGridTool : ToolbarTool
{
    public override void InstantiateTool(GameObject tool)
    {
    }

    public override void DestroyTool(GameObject tool)
    {
        Destroy(tool);
    }
}
