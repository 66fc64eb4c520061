/*
 * A data set of server objects keyed by Id that callers can add to and remove from, and whose ids
 * are checked against the server. FetchRemoteData picks an id list and sends it through
 * validationRequestHandler, whose response passes through resultParser into the base class's
 * RemoteDataReceived. FetchAndAddEntries returns keys already held and fetches the rest. Each
 * request in flight sits in activeFetches under its joined key list, so a later request covered by
 * a running fetch joins that fetch's callback queue instead of asking again.
 * ModifiableDataSetListFetcher pairs one request handler with a callback queue and reports its own
 * completion back to the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IO.Swagger.Model;
using Newtonsoft.Json;
using UnityEngine;

public class ModifiableDataSet<T, U>: AbstractDataSet<T>, IModifiableDataSet<T> where T:ServerObject, new() where U:APIResult
{
    protected EntityListAPIRequestHandler<U> validationRequestHandler;
    protected IListResultParser<T,U> resultParser;
    protected List<T> localEntries;
    protected List<string> initialIds;

    // this is a list of all the fetches we have active
    // we need it so that when we use -FetchAndAddEntries- we will know that it's already in the process of retriving
    // the thing we need, so we dont ask for that parameter again, but simply add our callback to some
    // active callbackqueue
    protected Dictionary<string, ModifiableDataSetListFetcher<T, U>> activeFetches = new Dictionary<string, ModifiableDataSetListFetcher<T, U>>();

    public ModifiableDataSet(
        EntityListAPIRequestHandler<U> validationRequestHandler,
        IListResultParser<T,U> resultParser,
        List<string> initialIds,
        List<T> localEntries = null, 
        string cacheKey = null,
        T defaultValue = null, 
        IDataSetItemDeletionHandler<T> deletionHandler= null,
        IDataSetItemPreloader<T> preloader = null) :
    base(cacheKey, defaultValue, deletionHandler, preloader )
    {
        this.resultParser = resultParser;
        this.validationRequestHandler = validationRequestHandler;
        // Binds the shared validation handler's response to this set, so every validation result
        // reaches ServerDataReceived.
        this.validationRequestHandler.SetResponseHandler(ServerDataReceived);
        this.initialIds = initialIds;
        this.localEntries = localEntries;
    }

    protected override void FetchRemoteData()
    {
        List<string> idList = null;
        // With no cache and no data, the initial ids are validated; with data, its current keys
        // are. With a cache but empty data, idList stays null and the else branch below reports
        // null straight to the base class.
        if (!HaveCache() && data.Count() == 0)
        {
            Debug.Log("MODIFIABLE: USING DEFAULT VALUES");
            idList = initialIds;
        }
        else 
        {
            if (data.Count > 0)
            {
                Debug.Log("Have values, use those");
                idList = data.Keys.ToList();
            }
        }

        if (idList != null && idList.Count > 0)
        {
            Debug.Log("Lets check our values: " + idList.Count);
            validationRequestHandler.SetIds(idList);
            validationRequestHandler.Fetch();
        }
        else
        {
            // Nothing is requested when there are no ids; the base class receives null directly.
            RemoteDataReceived(null);
        }
    }
        
    public void AddEntry(T entry)
    {
        // Edits are refused while validation is in flight, so they cannot be overwritten when the
        // server result is applied.
        if (validationRequestHandler.IsBusy())
        {
            Debug.LogError("::AddEntry - you are adding an entry but the colleciton is in the process of validating to the servers. This will cause your addition to be ignored");
            return;
        }
        // A duplicate Id is only logged, and SetDirty runs only for a real addition.
        if (data.ContainsKey(entry.Id))
        {
            Debug.LogWarning("Attempting to add entry that's already there!");
        }
        else
        {
            data.Add(entry.Id, entry);
            SetDirty();
        }
    }

    public void RemoveEntry(T entry)
    {
        if (validationRequestHandler.IsBusy())
        {
            Debug.LogError("::RemoveEntry - you are removing an entry but the colleciton is in the process of validating to the servers. This will cause your addition to be ignored");
            return;
        }
        // Removing a missing Id is a no-op on the dictionary, but SetDirty is still called.
        data.Remove(entry.Id);
        SetDirty();
    }

    public void RemoveEntryByKey(string key)
    {
        if (validationRequestHandler.IsBusy())
        {
            Debug.LogError("::RemoveEntryByKey - you are removing an entry but the colleciton is in the process of validating to the servers. This will cause your addition to be ignored");
            return;
        }
        data.Remove(key);
        SetDirty();
    }

    public void FetchAndAddEntries(List<string> keys, Action<List<T>> entriesAvailableHandler)
    {
        List<T> readyEntries = new List<T>();

        // Before the set is available the handler is called synchronously with an empty list.
        if (!IsAvailable())
        {
            Debug.LogError("Attempt to fetch while not ready. Returning empty list!");
            entriesAvailableHandler(readyEntries);
            return;
        }

        foreach (string key in keys)
        {
            if (data.ContainsKey(key))
            {
                readyEntries.Add(data[key]);
            }
        }

        // we already have all the keys
        if (readyEntries.Count == keys.Count)
        {
            // Every key is already held, so the handler is called synchronously and no request is
            // made.
            entriesAvailableHandler(readyEntries);
            return;
        }

        // do we do currently have any fetches that contain all of our ids?
        ModifiableDataSetListFetcher<T, U> match = GetMatchingRunningFetcher(keys);
        // A running fetch covering all these keys is joined, and its handler will receive that
        // fetch's full result.
        if (match != null)
        {
            match.CallbackQueue.Add(entriesAvailableHandler);
            return;
        }

        // The request covers every key, not only the missing ones. For keys A, B and C with A
        // already held, it asks for all three, and the handler gets whatever the server returns.
        EntityListAPIRequestHandler<U> requestHandler = new EntityListAPIRequestHandler<U>(validationRequestHandler);
        requestHandler.SetIds(keys);
        ModifiableDataSetListFetcher<T,U> fetcher = new ModifiableDataSetListFetcher<T, U>(requestHandler, FetchedResponseReceivedFromServer);

        fetcher.CallbackQueue.Add(entriesAvailableHandler);
        // Registered under the dot-joined key list so FetchedResponseReceivedFromServer can find
        // and remove it when the response arrives.
        activeFetches.Add(ListToKey(keys), fetcher);

        // make the call
        fetcher.RequestHandler.Fetch();
    }

    private ModifiableDataSetListFetcher<T, U> GetMatchingRunningFetcher(List<string> keysMissing)
    {
        foreach (KeyValuePair<string, ModifiableDataSetListFetcher<T, U>> fetch in activeFetches)
        {
            // Matches when the intersection with the fetch's ids has as many items as the request.
            // For a running fetch of A, B and C, a request for B and C gives 2 == 2 and joins it.
            // Intersect yields distinct ids, so a request that repeats a key never matches.
            IEnumerable<string> contained = fetch.Value.RequestHandler.RequestedIds.Intersect(keysMissing);
            if (contained != null && contained.Count() == keysMissing.Count)
            {
                return fetch.Value;
            }
        }
        return null;
    }

    private void FetchedResponseReceivedFromServer(bool success, ModifiableDataSetListFetcher<T, U> source)
    {
        List<T> serverFetchedEntries = new List<T>();
        if (success)
        {
            // Only ids not already held are added. Existing entries keep their cached object
            // rather than the server copy.
            serverFetchedEntries = resultParser.GetDataList(source.RequestHandler.Result);

            // need to reconsile what we got from the server with what we have in cache
            foreach (T serverObj in serverFetchedEntries)
            {
                if (!data.ContainsKey(serverObj.Id))
                {
                    data.Add(serverObj.Id, serverObj);
                    SetDirty();
                }
            }
        }

        // remove us from our active fetches
        string key = ListToKey(source.RequestHandler.RequestedIds);
        if (activeFetches.ContainsKey(key))
        {
            activeFetches.Remove(key);
        }
        else
        {
            Debug.LogError("Error: after a fetcher completed, it could not be found in our active fetchers by key!");
        }

        // send back doesn't just consider what we have in -this- fetch. it considers EVERYTHING
        // that was in the fetch calls we where associated with. So make sure our calls are well split up
        source.CallbackQueue.CallAndClear(serverFetchedEntries);
    }

    private string ListToKey(List<string> ids)
    {
        if(ids.Count>0)
        {
            // For ids "a" and "b" the key is "a.b"; an empty list gives ".".
            return string.Join(".", ids.ToArray());
        }
        return ".";
    }

    private void ServerDataReceived(bool success, IAPIRequestHandler<U> handler)
    {
        List<T> serverData = null;
        if (success)
        {
            // On failure serverData stays null and the base class receives null.
            serverData = resultParser.GetDataList(handler.Result);
        }
        RemoteDataReceived(serverData);
    }
}

public class ModifiableDataSetListFetcher<T,U> where T:ServerObject where U:APIResult
{
    protected OneArgumentActionCallbackQueue<List<T>> callbackQueue;
    protected EntityListAPIRequestHandler<U> requestHandler ;
    protected Action<bool, ModifiableDataSetListFetcher<T,U>> fetchCompleteHandler;

    public ModifiableDataSetListFetcher(
        EntityListAPIRequestHandler<U> requestHandler, 
        Action<bool, ModifiableDataSetListFetcher<T,U>> fetchCompleteHandler )
    {
        this.requestHandler = requestHandler;
        // Binds this fetcher's own handler, so each response reaches this fetcher instead of the
        // set's validation handler.
        this.requestHandler.SetResponseHandler(ServerDataReceived);
        this.fetchCompleteHandler = fetchCompleteHandler;
    }

    public OneArgumentActionCallbackQueue<List<T>> CallbackQueue
    {
        get
        {
            if(callbackQueue==null)
            {
                callbackQueue = new OneArgumentActionCallbackQueue<List<T>>();
            }
            return callbackQueue;
        }
    }

    public EntityListAPIRequestHandler<U> RequestHandler
    {
        get
        {
            return requestHandler;
        }
    }
        
    private void ServerDataReceived(bool success, IAPIRequestHandler<U> handler)
    {
        if (fetchCompleteHandler != null)
        {
            // Passes itself along so the set can find its request ids, its activeFetches key and
            // its callback queue.
            fetchCompleteHandler(success, this);
        }
        else
        {
            Debug.LogWarning("Fetch finished, but no one to tell about it!");
        }
    }
}
