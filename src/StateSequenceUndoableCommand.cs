/*
 * An undoable command tied to one node of a state sequence. Undo asks the manager to restore the
 * node before it, Redo first loads and then restores the node itself, and Cleanup asks the manager
 * to remove the node. Each coroutine calls its callback only after the restore it waits on has
 * finished.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An undoable step of a StateSequence: undo goes back to the state before it, redo returns to its own state.
/// </summary>
public abstract class StateSequenceUndoableCommand<T> : UndoableCommand
{
    protected LinkedListNode<T> state;
    protected StateSequenceManager<T> stateManager;
    protected bool isLoading;
    protected bool isLoaded = true;
    protected bool saveIsFinished = true;

    public override IEnumerator Undo(System.Action undoComplete = null)
    {
        // For the sequence's first node, Previous is null, so null is what reaches RestoreState.
        yield return stateManager.RestoreState(state.Previous);
        if (undoComplete != null)
        {
            undoComplete();
        }
    }

    public override IEnumerator Redo(System.Action redoComplete = null)
    {
        yield return Load();
        yield return stateManager.RestoreState(state);
        if (redoComplete != null)
        {
            redoComplete();
        }
    }

    public override IEnumerator Load(System.Action loadComplete = null)
    {
        isLoading = false;
        isLoaded = true;
        yield return base.Load(loadComplete);
    }

    public override void SaveAndUnload()
    {
        saveIsFinished = true;
    }

    public override void Cleanup()
    {
        // The node is removed from the manager before the base cleanup runs.
        stateManager.RemoveState(state);
        base.Cleanup();
    }
}
