/*
 * An abstract base that makes each toolbar tool supply setup and teardown for a given GameObject.
 */
using UnityEngine;

public abstract class ToolbarTool : MonoBehaviour, IToolbarTool
{
    void Start()
    {
    }

    public abstract void InstantiateTool(GameObject tool);

    public abstract void DestroyTool(GameObject tool);
}
