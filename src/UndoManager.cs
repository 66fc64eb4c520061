/*
 * Keeps a project's history as two stacks of command components, newest last. Pushing a new
 * command cleans up and clears the redo stack. Undo and Redo move the top command to the other
 * stack at once, then run its coroutine. Listeners get the counts only after that coroutine ends,
 * while Push and Clear notify at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The project editor's undo and redo stacks of UndoableCommands.
/// </summary>
public class UndoManager : MonoBehaviour
{
    public delegate void UndoStacksChanged(int undoCount, int redoCount);
    public static event UndoStacksChanged OnUndoStacksChanged;

    private List<UndoableCommand> undoStack = new List<UndoableCommand>();
    private List<UndoableCommand> redoStack = new List<UndoableCommand>();

    /// <summary>
    /// Set when the project changed in a way that cannot be undone.
    /// </summary>
    public bool DirtyButNotUndoable { get; set; }

    public int UndoableCommandCount
    {
        get
        {
            return undoStack.Count;
        }
    }

    public void PushUndoableCommand(UndoableCommand command)
    {
        // A new change makes the redo history meaningless, so those commands are cleaned up (by
        // default their GameObjects are destroyed) before the push.
        CleanupCommands(redoStack);
        undoStack.Add(command);
        NotifyStacksChanged();
    }

    public void Undo(System.Action undoComplete = null)
    {
        if (undoStack.Count == 0)
        {
            return;
        }

        UndoableCommand command = undoStack[undoStack.Count - 1];
        undoStack.RemoveAt(undoStack.Count - 1);
        // The command changes stacks before its coroutine runs, so UndoableCommandCount already
        // excludes it while the undo is still in progress.
        redoStack.Add(command);
        StartCoroutine(RunAndNotify(command.Undo(undoComplete)));
    }

    public void Redo(System.Action redoComplete = null)
    {
        if (redoStack.Count == 0)
        {
            return;
        }

        UndoableCommand command = redoStack[redoStack.Count - 1];
        redoStack.RemoveAt(redoStack.Count - 1);
        undoStack.Add(command);
        StartCoroutine(RunAndNotify(command.Redo(redoComplete)));
    }

    public void ClearUndoStack()
    {
        CleanupCommands(redoStack);
        CleanupCommands(undoStack);
        DirtyButNotUndoable = false;
        NotifyStacksChanged();
    }

    private IEnumerator RunAndNotify(IEnumerator step)
    {
        // In a Unity coroutine, yielding a nested IEnumerator waits until it has finished, so the
        // notification reports the stack sizes after the command's step is done.
        yield return step;
        NotifyStacksChanged();
    }

    private void CleanupCommands(List<UndoableCommand> commands)
    {
        // Newest commands are cleaned first, and the list is cleared only after every Cleanup has
        // run.
        for (int i = commands.Count - 1; i >= 0; i--)
        {
            commands[i].Cleanup();
        }
        commands.Clear();
    }

    private void NotifyStacksChanged()
    {
        if (OnUndoStacksChanged != null)
        {
            OnUndoStacksChanged(undoStack.Count, redoStack.Count);
        }
    }
}
