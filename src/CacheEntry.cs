using System;

// An object held in an in-memory cache, with its id and the time it was cached.
public class CacheEntry<T>
{
	protected string id;
	protected DateTime timestamp;
	protected T cachedObject;

	public CacheEntry(string id, DateTime timestamp, T cachedObject)
	{
		this.id = id;
		this.timestamp = timestamp;
		this.cachedObject = cachedObject;
	}

	public T CachedObject
	{
		get { return cachedObject; }
	}
}
