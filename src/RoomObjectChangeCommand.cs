using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IO.Swagger.Model;

/// <summary>
/// An undoable change of the room objects (added, removed, moved, turned, lifted, scaled, restyled): it keeps the room
/// objects of the room view before and after the change, and puts the room back to one or the other.
/// </summary>
public class RoomObjectChangeCommand : UndoableCommand
{
    private RoomObjectManager manager;
    private List<RoomObjectItem> before;
    private List<RoomObjectItem> after;

    public static RoomObjectChangeCommand Create(RoomObjectManager manager, List<RoomObjectItem> before, List<RoomObjectItem> after)
    {
        GameObject go = new GameObject("RoomObjectChangeCommand");
        RoomObjectChangeCommand command = go.AddComponent<RoomObjectChangeCommand>();
        command.manager = manager;
        command.before = before;
        command.after = after;
        return command;
    }

    public override IEnumerator Undo(System.Action undoComplete = null)
    {
        if (manager != null)
        {
            manager.RestoreRoomObjects(before);
        }
        if (undoComplete != null)
        {
            undoComplete();
        }
        yield break;
    }

    public override IEnumerator Redo(System.Action redoComplete = null)
    {
        if (manager != null)
        {
            manager.RestoreRoomObjects(after);
        }
        if (redoComplete != null)
        {
            redoComplete();
        }
        yield break;
    }
}
