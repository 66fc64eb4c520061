using System;
using System.Collections.Generic;

// Callbacks waiting for one piece of work with one result.
public class OneArgumentActionCallbackQueue<T>
{
	protected List<Action<T>> callbacks = new List<Action<T>>();

	// Returns true when the queue was empty: the caller starts the work.
	public bool Add(Action<T> callback)
	{
		callbacks.Add(callback);
		return callbacks.Count == 1;
	}

	public void CallAndClear(T arg)
	{
		List<Action<T>> toCall = callbacks;
		callbacks = new List<Action<T>>();
		foreach (Action<T> callback in toCall)
		{
			if (callback != null)
			{
				callback(arg);
			}
		}
	}
}
