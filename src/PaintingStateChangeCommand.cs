using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PaintingStateChangeCommand : StateSequenceUndoableCommand<PaintingState> 
{
    public bool WasPaintStroke;
    private PaintStroke undonePaintStroke;
    public static PaintingStateChangeCommand Create(LinkedListNode<PaintingState> paintingState, StateSequenceManager<PaintingState> manager)
    {
        // The command is a component, so it needs its own GameObject to live on.
        GameObject go = new GameObject();
        PaintingStateChangeCommand c = go.AddComponent<PaintingStateChangeCommand>();
        c.state = paintingState;
        c.stateManager = manager;
        return c;
    }

    public LinkedListNode<PaintingState> State { get { return state; } }

    public override IEnumerator Undo(System.Action undoComplete = null)
    {
        if (WasPaintStroke)
        {
            // Keeps the removed stroke so Redo can record the same stroke again. The stroke
            // changes before the base state changes.
            undonePaintStroke = Singleton<ProjectEditor>.Instance.RoomPainter.RemoveLastPaintStroke();
        }
        yield return base.Undo(undoComplete);
    }

    public override IEnumerator Redo(System.Action redoComplete = null)
    {
        if (WasPaintStroke)
        {
            Singleton<ProjectEditor>.Instance.RoomPainter.RecordSessionStroke(undonePaintStroke);
        }
        yield return base.Redo(redoComplete);
    }

    public override void Cleanup()
    {
        State.Value.Cleanup();
        base.Cleanup();
    }

    public void CleanupMemory()
    {
        State.Value.CleanupMemory();
    }

    public override IEnumerator Load(System.Action loadComplete = null)
    {
        // To avoid a race condition, first wait on any existing save to finish (could happen if switching between simultenously)
        while(!saveIsFinished)
        {
            yield return null;
        }


        // Waits for any other load of this state to finish before checking isLoaded.
        while(isLoading)
        {
            yield return null;
        }

        // after that completed loading, we know if this is still loaded or not
        if(isLoaded)
        {
            yield return base.Load(loadComplete);
            yield break;
        }

        // Make this synchronous, so if we undo/redo fast we don't have a race condition blowing it up.
        isLoading = true;
        yield return state.Value.Load();
        yield return base.Load(loadComplete);
    }

    public override void SaveAndUnload()
    {
        // Cleared before saving so a concurrent Load blocks until the save reports it has
        // finished.
        saveIsFinished = false;
        isLoaded = false;
        state.Value.SaveAndUnload();
        base.SaveAndUnload();
    }
}
