using System.Collections.Generic;

/// <summary>
/// An ordered history of states with a cursor on the current one.
/// Inserting a state after the current one drops the states that followed it.
/// </summary>
public class StateSequence<T>
{
    private LinkedList<T> states = new LinkedList<T>();

    public LinkedListNode<T> First
    {
        get
        {
            return states.First;
        }
    }

    public LinkedListNode<T> CurrentState { get; set; }

    public void Insert(LinkedListNode<T> state)
    {
        LinkedListNode<T> next = (CurrentState != null && CurrentState.List == states) ? CurrentState.Next : states.First;
        while (next != null)
        {
            LinkedListNode<T> following = next.Next;
            states.Remove(next);
            next = following;
        }

        states.AddLast(state);
        CurrentState = state;
    }

    public void Remove(LinkedListNode<T> state)
    {
        if (state == null || state.List != states)
        {
            return;
        }

        if (CurrentState == state)
        {
            CurrentState = state.Previous;
        }
        states.Remove(state);
    }

    public void Clear()
    {
        states.Clear();
        CurrentState = null;
    }
}
