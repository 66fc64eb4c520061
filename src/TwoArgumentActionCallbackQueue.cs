using System;
using System.Collections.Generic;

// Callbacks waiting for one piece of work with two results.
public class TwoArgumentActionCallbackQueue<T, U>
{
	protected List<Action<T, U>> callbacks = new List<Action<T, U>>();

	// Returns true when the queue was empty: the caller starts the work.
	public bool Add(Action<T, U> callback)
	{
		callbacks.Add(callback);
		return callbacks.Count == 1;
	}

	public void CallAndClear(T arg1, U arg2)
	{
		List<Action<T, U>> toCall = callbacks;
		callbacks = new List<Action<T, U>>();
		foreach (Action<T, U> callback in toCall)
		{
			if (callback != null)
			{
				callback(arg1, arg2);
			}
		}
	}
}
