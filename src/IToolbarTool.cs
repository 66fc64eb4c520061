using UnityEngine;

/// <summary>
/// A tool that a toolbar creates and removes.
/// </summary>
public interface IToolbarTool
{
    void InstantiateTool(GameObject tool);

    void DestroyTool(GameObject tool);
}
