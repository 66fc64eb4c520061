/*
 * Loads 3D models from asset bundles keyed by geometry definition Id, sharing one download per Id
 * among all callers. ModelForGeometryDefinition answers at once for plane geometry or an already
 * cached Id. Otherwise it adds the callback to that Id's queue and, when it creates the queue,
 * starts an AssetBundleLoader run by the MonoBehaviour passed in. When a loader finishes,
 * HandlePrefabLoaded or HandleAssetCached removes the Id's queue and loader and flushes every
 * queued callback. The handlers look up both dictionaries by Id and treat a missing entry as an
 * error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.Networking;

public class ModelCache
{
    /// <summary>
    /// Keeps the bundle loaded alongside the prefab and its asset name, so a cache hit can call
    /// LoadAsset on the bundle again.
    /// </summary>
    public struct AssetBundleWithName
    {
        public string name;
        public AssetBundle assetBundle;
        public GameObject prefab;
    }

    //So we can run a coroutine
    private MonoBehaviour runner;

    public ModelCache(MonoBehaviour runner)
    {
        this.runner = runner;
    }

    /// <summary>
    /// Finished loads by definition Id. Entries here hold live bundles that ClearCache and
    /// ClearCacheForGeometry unload.
    /// </summary>
    protected Dictionary<string, AssetBundleWithName> geometryDefintionToModelCache;
    /// <summary>
    /// Waiting callbacks by Id. An Id is present only while a load for it is in flight.
    /// </summary>
    protected Dictionary<string, TwoArgumentActionCallbackQueue<GameObject, AssetBundle>> geometryCallbacks;
    protected Dictionary<string, AssetBundleLoader> geometryLoaders;
        
    protected Dictionary<string,AssetBundleWithName> GeometryCache
    {
        get
        {
            if(geometryDefintionToModelCache==null)
            {
                geometryDefintionToModelCache = new Dictionary<string, AssetBundleWithName>();
            }
            return geometryDefintionToModelCache;
        }
    }

    protected Dictionary<string,TwoArgumentActionCallbackQueue<GameObject,AssetBundle>> GeometryCallbacks
    {
        get
        {
            if(geometryCallbacks==null)
            {
                geometryCallbacks = new Dictionary<string, TwoArgumentActionCallbackQueue<GameObject,AssetBundle>> ();
            }
            return geometryCallbacks;
        }
    }

    protected Dictionary<string,AssetBundleLoader> GeometryLoaders
    {
        get
        {
            if(geometryLoaders==null)
            {
                geometryLoaders = new Dictionary<string, AssetBundleLoader> ();
            }
            return geometryLoaders;
        }
    }

    public void ClearCacheForGeometry(GeometryDefinition definition)
    {
        if (GeometryCache.ContainsKey(definition.Id))
        {
            // Unload(true) also destroys objects loaded from the bundle. The prefab is destroyed
            // and UnloadUnusedAssets frees whatever is left.
            GeometryCache[definition.Id].assetBundle.Unload(true);
            GameObject.Destroy(GeometryCache[definition.Id].prefab);
            GeometryCache.Remove(definition.Id);
            Resources.UnloadUnusedAssets();
        }
        if (GeometryCallbacks.ContainsKey(definition.Id))
        {
            // Pending callers receive (null, null) so none waits forever. The loader entry is
            // removed as well, so if that loader reports later it reaches the unknown-loader
            // branch of its handler, which unloads the bundle.
            GeometryCallbacks[definition.Id].CallAndClear(null, null);
            GeometryCallbacks.Remove(definition.Id);
            GeometryLoaders.Remove(definition.Id);
        }
    }

    public void ClearCache()
    {
        // Bundles are unloaded while enumerating and the dictionary is cleared only afterwards,
        // because it cannot be modified during the loop.
        foreach(KeyValuePair<string,AssetBundleWithName> entry in GeometryCache)
        {
            entry.Value.assetBundle.Unload(true);
            GameObject.Destroy(entry.Value.prefab);
        }

        GeometryCache.Clear();

        Resources.UnloadUnusedAssets();

        foreach(KeyValuePair<string,TwoArgumentActionCallbackQueue<GameObject,AssetBundle>> entry in GeometryCallbacks)
        {
            // Every caller still waiting is answered with nulls before the queues and loaders are
            // dropped.
            entry.Value.CallAndClear (null, null);
        }
        GeometryCallbacks.Clear();
        GeometryLoaders.Clear();
    }

    public bool IsCached(GeometryDefinition definition)
    {
        // Non-remote definitions, and remote ones with no URL, count as cached. Remote ones ask
        // Unity's Caching for version 1 of the URL, so a bundle stored under another version
        // number reports false.
        if (definition.IsRemoteSource())
        {
            string url = definition.GetAssetUrl();
            if(string.IsNullOrEmpty(url))
            {
                return true;
            }
            bool isCached = Caching.IsVersionCached(url, 1);
            return isCached;
        }
        return true;
    }

    public void ModelForGeometryDefinition
    (GeometryDefinition definition, System.Action<GameObject,AssetBundle> callback, bool onlyCache = false)
    {
        // Plane geometry never loads a bundle. It returns the area rug prefab with a null bundle.
        if (definition.GeometrySource == "plane")
        {
            callback(ProjectEditor.Instance.CurrentRoomObjectManager.AreaRugPlanePrefab, null);
            return;
        }

        if (GeometryCache.ContainsKey(definition.Id))
        {
            // A cache hit reloads the asset by its stored name from the kept bundle and calls back
            // synchronously.
            GameObject loadedGameObject = GeometryCache[definition.Id].assetBundle.LoadAsset<GameObject>(GeometryCache[definition.Id].name);
            callback(loadedGameObject, GeometryCache[definition.Id].assetBundle);
            return;
        }

        //have a callback already? just add us to it
        if (GeometryCallbacks.ContainsKey(definition.Id))
        {
            // A later caller for an Id already loading just joins the queue. Its onlyCache flag is
            // ignored, because the first call already chose the handler.
            GeometryCallbacks[definition.Id].Add(callback);
        }
        else
        {
            string assetUrl = definition.GetAssetUrl();
            if (string.IsNullOrEmpty(assetUrl))
            {
                Debug.LogWarning("Geometry is missing a url for this platform!");
                // No queue is created, so the next request for this Id checks the URL again.
                callback(null, null);
                return;
            }

            // new bundle add to callback list, lets start a loader
            TwoArgumentActionCallbackQueue<GameObject, AssetBundle> callbackQueue = new TwoArgumentActionCallbackQueue<GameObject, AssetBundle>();
            callbackQueue.Add(callback);
            // The queue and the loader are both registered before Fetch, because the handlers
            // treat an Id missing from either dictionary as an error.
            GeometryCallbacks.Add(definition.Id, callbackQueue);

            AssetBundleLoader loader;

            if (onlyCache)
            {
                // With onlyCache the bundle is downloaded and then unloaded by HandleAssetCached,
                // and nothing is added to GeometryCache.
                loader = new AssetBundleLoader(runner, definition.Id, assetUrl, HandleAssetCached);
            }
            else
            {
                loader = new AssetBundleLoader(runner, definition.Id, assetUrl, HandlePrefabLoaded);
            }

            GeometryLoaders.Add(definition.Id, loader);
            loader.Fetch();

        }
    }

    private void HandleAssetCached(string clientId, AssetBundle bundle)
    {
        AssetBundleLoader loader = GeometryLoaders.ContainsKey(clientId)
            ? GeometryLoaders[clientId]
            : null;
        TwoArgumentActionCallbackQueue<GameObject, AssetBundle> callbackQueue = GeometryCallbacks.ContainsKey(clientId)
            ? GeometryCallbacks[clientId]
            : null;

        // Even on success every waiting callback gets (null, null) and the bundle is unloaded, so
        // an onlyCache caller learns only that the load finished.
        if (bundle != null)
        {
            // The Id was cleared while loading. Waiting callers get nulls, or if none are left,
            // the bundle is unloaded so it is not kept.
            if (loader == null)
            {
                Debug.LogError("Received callback from unknown loader!");
                if (callbackQueue != null)
                {
                    callbackQueue.CallAndClear(null, null);
                    GeometryCallbacks.Remove(clientId);
                }
                else
                {
                    bundle.Unload(true);
                }
                return;
            }

            // A loader with no waiting queue has its entry removed and its bundle unloaded.
            if (callbackQueue == null)
            {
                Debug.LogError("Got a callback from loader, but no one is waiting!");
                GeometryLoaders.Remove(clientId);
                bundle.Unload(true);
                return;
            }

            GeometryCallbacks.Remove(clientId);
            GeometryLoaders.Remove(clientId);

            string[] assetNames = bundle.GetAllAssetNames();
            List<GameObject> loadedAssets = new List<GameObject>();
            foreach (string assetName in assetNames)
            {
                GameObject loadedGameObject = bundle.LoadAsset<GameObject>(assetName);
                if (loadedGameObject != null)
                {
                    loadedAssets.Add(loadedGameObject);
                }
            }

            bundle.Unload(true);
            callbackQueue.CallAndClear(null, null);
        }
        else
        {
            // A null bundle means the load failed. Both entries are cleared and any waiters get
            // nulls.
            GeometryCallbacks.Remove(clientId);
            GeometryLoaders.Remove(clientId);
            if (callbackQueue != null)
            {
                callbackQueue.CallAndClear(null, null);
            }
        }
    }

    private void HandlePrefabLoaded(string clientId, AssetBundle bundle)
    {
        // Stays null unless the bundle holds exactly one GameObject, which makes the final branch
        // pass (null, null) when the bundle is missing.
        GameObject loadedPrefab = null;

        AssetBundleLoader loader = GeometryLoaders.ContainsKey(clientId)
            ? GeometryLoaders[clientId]
            : null;
        TwoArgumentActionCallbackQueue<GameObject, AssetBundle> callbackQueue = GeometryCallbacks.ContainsKey(clientId)
            ? GeometryCallbacks[clientId]
            : null;

        if (loader == null)
        {
            Debug.LogError("Received callback from unknown loader!");
            if (callbackQueue != null)
            {
                callbackQueue.CallAndClear(null, null);
                GeometryCallbacks.Remove(clientId);
            }
            else
            {
                bundle.Unload(true);
            }
            return;
        }

        if (callbackQueue == null)
        {
            Debug.LogError("Got a callback from loader, but no one is waiting!");
            GeometryLoaders.Remove(clientId);
            bundle.Unload(true);
            return;
        }

        // Entries are removed before callbacks run. A callback that asks for the same Id again
        // then finds it in GeometryCache on success, or starts a fresh load on failure.
        GeometryCallbacks.Remove(clientId);
        GeometryLoaders.Remove(clientId);

        if (bundle != null)
        {

            string[] assetNames = bundle.GetAllAssetNames();
            List<GameObject> loadedAssets = new List<GameObject>();
            foreach (string assetName in assetNames)
            {

                GameObject loadedGameObject = bundle.LoadAsset<GameObject>(assetName);
                if (loadedGameObject != null)
                {
                    loadedAssets.Add(loadedGameObject);
                }
            }

            //Store these in the cache for later
            //Note: they are stored AS PREFABS, these are not instances of these things. you MUST instantiate
            //copies of them!
            if (loadedAssets.Count == 1)
            {
                // Exactly one GameObject is required. A bundle with two prefab assets gives a
                // count of 2, and a count of 0 also takes the else branch, so in both cases
                // callers get nulls.
                loadedPrefab = loadedAssets[0];

                if (loadedPrefab != null)
                {
                    // Shaders are re-resolved against the locally available ones before the prefab
                    // is cached and handed out.
                    loadedPrefab = ResetShadersForGameObject(loadedPrefab);

                    // Stored as a prefab, not an instance. Callers must instantiate copies, and
                    // cache hits later reload the same asset by name.
                    GeometryCache.Add(clientId, new AssetBundleWithName
                        {
                            name = loadedPrefab.name,
                            assetBundle = bundle,
                            prefab = loadedPrefab
                        }
                    );
                    callbackQueue.CallAndClear(loadedPrefab, bundle);
                }
                else
                {
                    Debug.LogError("Failed to get a game object out of the asset bundle!");
                    callbackQueue.CallAndClear(null, null);
                }
            }
            else
            {
                Debug.LogError("Trying to load a model from a bundle with more than one asset. Can't decide! ");
                callbackQueue.CallAndClear(null, null);
            }
        }
        else
        {
            callbackQueue.CallAndClear(loadedPrefab, bundle);
        }
    }

    /// <summary>
    /// Works on sharedMaterials, so the shader change applies to the material assets themselves. It
    /// returns the same GameObject it was given.
    /// </summary>
    private GameObject ResetShadersForGameObject(GameObject go)
    {
        MeshRenderer[] renderers = go.GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer renderer in renderers)
        {
            Material[] materials = renderer.sharedMaterials;
            foreach (Material m in materials)
            {
                string shaderName = m.shader.name;

                // Each material first gets the local shader with the same name. If none is found
                // it falls back to "Standard", and if that is also missing the shader is set to
                // null.
                Shader shader = Shader.Find(shaderName);
                if (shader != null)
                {
                    m.shader = shader;
                }
                else
                {
                    shader = Shader.Find("Standard");
                    if (shader != null)
                    {
                        m.shader = shader;
                        Debug.LogWarning("Shader " + shaderName + " could not be found - using standard instead");
                    }
                    else
                    {
                        m.shader = null;
                        Debug.LogError("Shader is missing locally and can't find standard shader- you will have no shader!");
                    }
                }
            }
        }
        return go;
    }

}
