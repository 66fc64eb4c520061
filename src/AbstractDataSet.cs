using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using IO.Swagger.Api;
using IO.Swagger.Model;
/*
 * Base abstraction of a cached client side object data set filled with a server list operation.
 * 
 * This one does NOT handle paged result sets, but you can extend it to work with a page request api if you need, of course.
 * 
 * This class TRIES TO HOLD AS LITTLE OF AN INFERENCE OVER TO WHATEVER CHILD IMPL YOU CREATE! So you have lots of freedom in how you implement and use it.
 *
 * 1. fetch datas and cache so they are locally available BEFORE you need to use them, to do this, make your child implementation 
 * pass all the data in to preload any cachable assets (textures and whatnot.)
 * 
 * 2. to get a list of datas to show as a menu listing, etc, just iterate over the results of the list with child.Get(id) and do what ever you want with it!
 * 
 */

public abstract class AbstractDataSet<T> : IDataSet where T:ServerObject, new()
{
	// Reference to default object for use when no ID is supplied- GET returns this to help the game from crashing because of null.
	protected T defaultValue;

	// True after the remote server data has been received.
	protected bool isAvailable;
	
	// True if a server update for the data is currently in progress.
	protected bool isReloading;
	
	// True if we have made changes to the local data which have not been written to disk.
	protected bool isDirty;

	// Callbacks for loads.
	protected OneArgumentActionCallbackQueue<IDataSet> fetchListener;
	
	// Handles local storage of server data. This is optional, if you don't supply a cache ID, no cacher is created and it won't cache.
	protected LocalJsonCacher<List<T>> cacher;
	
	// Handles deleting client side resources when a Server side item is deleted.
	protected IDataSetItemDeletionHandler<T> deletionHandler;

	// Handles preloading things like textures for each data item.
	protected IDataSetItemPreloader<T> preloader;
	
	// Access to data we've cached from the server.
	protected Dictionary<string, T> data = new Dictionary<string, T> ();
	
	// Make a new instance of this object with optinoal ID to create a local cache of the server returned data with, and optional default value for the server data when a null is requested.
	public AbstractDataSet(string cacheKey = null, T defaultValue = default(T), IDataSetItemDeletionHandler<T> deletionHandler = null, IDataSetItemPreloader<T> preloader = null)
	{
		// Without a cache key no cacher exists, so CacheIfRequired, HaveCache and LoadCache do
		// nothing and the set lives only in memory.
		if (cacheKey != null) {
			this.cacher = new LocalJsonCacher<List<T>> (cacheKey);
		}
		this.defaultValue = defaultValue;
		this.deletionHandler = deletionHandler;
		this.preloader = preloader;
	}
	
	// Auto initialized when first accessed.
	protected T Default
	{
		get
		{
			// Built on first use so Get can hand back an object for missing ids even when the
			// constructor received no default.
			if(defaultValue == null)
			{
				defaultValue = new T();
			}
			return defaultValue;
		}
	}
	
	// Auto initialized when accessed.
	protected OneArgumentActionCallbackQueue<IDataSet> FetchListener
	{
		get
		{
			// Created on first use so Fetch and RemoteDataReceived always share the same queue.
			if (fetchListener == null)
			{
				fetchListener = new OneArgumentActionCallbackQueue<IDataSet>();
			}
			return fetchListener;
		}
	}
	
	// generic caches the local data if it is dirty.
	public void CacheIfRequired()
	{
		// With no cacher the dirty flag stays set, since nothing was written.
		if (isDirty && cacher != null)
		{
			// Writes every item held now, not only the ones that changed.
			cacher.Save(data.Values.ToList());
			isDirty = false;
		}
	}
	
	// Request data set to be filled.
	public void Fetch(Action<IDataSet> onSetAvailable, bool forceRefresh = false)
	{
		// Already loaded and no refresh asked for: answer at once without contacting the server.
		if(isAvailable && forceRefresh == false)
		{
			onSetAvailable(this);
			return;
		}
		// On the first fetch a disk cache makes the set usable right away; the callback then runs
		// here and again when the server reply arrives.
		if (isAvailable == false)
		{
			if (LoadCache() == true)
			{
				isAvailable = true;
				onSetAvailable(this);
			}
		}
		
		// A remote fetch starts only when Add reports true; with forceRefresh on a loaded set the
		// callback waits for the server reply.
		if (FetchListener.Add(onSetAvailable) == true )
		{
			isReloading = true;
			FetchRemoteData();
		}
	}
	
	// Check if the data set is available yet.
	public bool IsAvailable()
	{
		return isAvailable;
	}
	
	// Check if the data set is currently being updated from the server.
	public bool IsReloading()
	{
		return isReloading;
	}
	
	// Add categories from this set to the list.
	public bool Filter<E>(ref List<E> validItems, IServerObjectFilter<E> filter) where E : ServerObject
	{
		if(isAvailable)
		{
			Dictionary<string, E> filterable = data as Dictionary<string, E>;
			filter.FilterDictionary(filterable, ref validItems);
		
			return true;
		}
		return false;
	}
	
	// Return list of all data.
	public List<E> List<E>() where E : ServerObject
	{
		if(IsAvailable() == false)
		{
			return new List<E>();
		}
		
		return ((data as Dictionary<string, E>).Values).ToList();
	}

	// Get a data item from the set.
	public bool Get<E>(string id, ref E val) where E : ServerObject
	{
		// Null and unknown ids both give Default with false, so callers must go by the return
		// value, not by whether val is set.
		if(id == null)
		{
			val = Default as E;
			return false;
		}
		
		if(data.ContainsKey(id))
		{
			val = data[id] as E;
			return true;
		}
		
		val = Default as E;
		return false;
	}
	
	// Check if data set has specific data item.
	public bool Has(string id)
	{
		if(id == null)
		{
			return false;
		}
		return data.ContainsKey(id);
	}
	
	// Implemented by child class to fetch data from server after the local cache if any is read.
	protected abstract void FetchRemoteData();
	
	// Called back by child class after data is fetched.
	protected void RemoteDataReceived(List<T> serverData)
	{
		// if the local cache was null, the server data may be null as well, we can only handle non-null server data sets.
		if (serverData != null)
		{
			// a list of the update items we received from the server, so that they local cache can be refreshed with the most current data set
			// we may have gotten sent a delete command from the server, so we need to track the full set we received to only add those items to our data cache.
			List<T> updatedChangeSet = new List<T>();
			
			// we will update our current data cache with the server sent changes and request preloading for each.
			foreach (T serverItem in serverData)
			{
				T localCopy;
				// The existing entry is needed so deletions and newer versions can release the
				// client resources tied to it.
				if (data.ContainsKey(serverItem.Id))
				{
					localCopy = data[serverItem.Id];
				}
				else
				{
					localCopy = null;
				}
				// An item with DeletedAt set is a deletion marker: it removes any local copy and
				// is never stored or written to the cache.
				if (serverItem.DeletedAt != null)
				{
					if (localCopy != null)
					{
						if (deletionHandler != null)
						{
							deletionHandler.Delete(localCopy);
						}
						data.Remove(serverItem.Id);
					}
					// skip adding this object to the set below.
					continue;
				}
				else 
				{
					if (localCopy != null && deletionHandler != null)
					{
						// Resources are released only when the server copy is strictly newer; a
						// missing UpdatedAt counts as DateTime.MinValue, so any dated server item
						// beats an undated local one.
						if (serverItem.UpdatedAt != null)
						{
							int compareResult = DateTime.Compare(serverItem.UpdatedAt.GetValueOrDefault(), localCopy.UpdatedAt.GetValueOrDefault());
							// if server is newer, replace client's with newer data.
							if (compareResult > 0)
							{
								// delete any client side resources related to having this object actually put on a surface.
								deletionHandler.Delete(localCopy);
							}
						}
					}
					// Replace items based on ID matching if available, then fetch anything we haven't already downloaded.
					if (localCopy != null)
					{
						// If they are the same updated date, we still replace the data with the most current data set from the server.
						data[serverItem.Id] = serverItem;
					}
					else
					{
						// Only ids not held before are preloaded; replaced items keep what was
						// loaded earlier.
						if (preloader != null)
						{
							preloader.Preload(serverItem);
						}
						data.Add(serverItem.Id, serverItem);
					}
				}
				// Only live items from this reply go to the disk cache, so the file holds the
				// latest server list without deletion markers.
				updatedChangeSet.Add(serverItem);
			}
			// save the updated data if a cache location was provided.
			if (cacher != null)
			{
				// we update our disk copy as part of this data transaction.
				isDirty = false;
				// If we have a server list, we cache it locally for later retrieval.
				cacher.Save(updatedChangeSet);
			}
		}
		// Set as available.
		isAvailable = true;
		// Reached even for a null list, so the set becomes available with whatever it held and
		// waiting callbacks still run.
		isReloading = false;
		// Every callback queued since the request began is answered here.
		FetchListener.CallAndClear(this);
	}

	// Tell the data set a modification was made which needs to be dual written to a backup location.
	protected void SetDirty()
	{
		isDirty = true;
	}
	
	// Check if a local cached data source is available.
	protected bool HaveCache()
	{
		if (cacher != null)
		{
			return cacher.HaveCache();
		}
		return false;
	}
	
	// Attempt to load our data from a local cache set on a previous run of the program, or created from default for a local set mirror of data on the server.
	private bool LoadCache()
	{
		if(cacher != null)
		{
			if(cacher.HaveCache() == false)
				return false;
			
			List<T> serverData = new List<T>();
			
			if(cacher.Load(ref serverData) == true)
			{
				// Cleared first so the cache replaces what is held instead of merging with it.
				data.Clear();
				foreach(T cacheItem in serverData)
				{
					// With duplicate ids in the file the first entry wins; later ones are logged
					// and dropped.
					if(data.ContainsKey(cacheItem.Id) == false)
					{
						data.Add(cacheItem.Id, cacheItem);
					}
					else
					{
						// this can happen if the cache has become corrupt from two or more items having the same id, which it shouldn't!
						UnityEngine.Debug.LogWarning("You have a data set with two elements that have the same id...we will not use the second element: " + cacheItem);
					}
				}
				return true;
			}
		}
		return false;
	}
}
