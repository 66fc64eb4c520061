using System;
using System.Collections.Generic;

// Callbacks waiting for one piece of work with no result.
public class ActionCallbackQueue
{
	protected List<Action> callbacks = new List<Action>();

	// Returns true when the queue was empty: the caller starts the work.
	public bool Add(Action callback)
	{
		callbacks.Add(callback);
		return callbacks.Count == 1;
	}

	public void CallAndClear()
	{
		List<Action> toCall = callbacks;
		callbacks = new List<Action>();
		foreach (Action callback in toCall)
		{
			if (callback != null)
			{
				callback();
			}
		}
	}
}
