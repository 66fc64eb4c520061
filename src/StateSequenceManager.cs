using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps a StateSequence and can go back to one of its states.
/// </summary>
public interface StateSequenceManager<T>
{
    void RemoveState(LinkedListNode<T> state);
    IEnumerator RestoreState(LinkedListNode<T> state);
}
