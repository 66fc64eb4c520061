/*
 * A base component for changes the UndoManager can reverse: subclasses supply Undo and Redo
 * coroutines, Load calls its callback at once by default, and Cleanup destroys the command's
 * GameObject.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A change that the UndoManager can undo and redo.
/// </summary>
public abstract class UndoableCommand : MonoBehaviour
{
    public abstract IEnumerator Undo(System.Action undoComplete = null);
    public abstract IEnumerator Redo(System.Action redoComplete = null);

    public virtual IEnumerator Load(System.Action loadComplete = null)
    {
        if (loadComplete != null)
        {
            loadComplete();
        }
        yield break;
    }

    public virtual void SaveAndUnload()
    {
    }

    public virtual void Cleanup()
    {
        Destroy(gameObject);
    }
}
