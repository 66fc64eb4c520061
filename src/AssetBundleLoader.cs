using System.Collections;
using UnityEngine;
using Newtonsoft.Json;
using IO.Swagger.Api;
using IO.Swagger.Model;

/*
 * Convenient access object for fetching asset bundles from the server.
 */

public class AssetBundleLoader
{
    // we need an initial version number.
    public const int VERSION_NUMBER = 1;

    // Access to continuations from http request handling.
    protected MonoBehaviour requestRunner;

    // Handler for the loaded asset bundle
    protected System.Action<string, AssetBundle> assetBundleHandler;

    // URL for our web fetch of the bundle.
    protected string url;

    // The client id we use to message back when our data is OK to use.
    protected string clientId;

    // Access to busy flag.
    protected bool isBusy;

	// Parameters for this specific api request.
	public AssetBundleLoader(MonoBehaviour requestRunner, string clientId, string url, System.Action<string, AssetBundle> assetBundleHandler)
    {
		this.requestRunner = requestRunner;
        this.url = url;
        this.clientId = clientId;
        this.assetBundleHandler = assetBundleHandler;
	}

    // Check if request is currently being processed.
    public bool IsBusy
    {
        get
        {
            return isBusy;
        }
    }

	// Fetches asset bundle data from server.
	public void Fetch()
	{
		// A Fetch while one is running is ignored, not queued.
		if(isBusy)
			return;

        isBusy = true;
        requestRunner.StartCoroutine(FetchFromServer());
    }
	
	
	// Actual data fetch thread.
	private IEnumerator FetchFromServer()
	{
		// Unity's Caching must be ready before LoadFromCacheOrDownload can use it, so wait a frame
		// at a time.
		while (!Caching.ready)
			yield return null;

        // A stored bundle with this version is reused; raising VERSION_NUMBER forces a fresh
        // download.
        WWW www = WWW.LoadFromCacheOrDownload(url, VERSION_NUMBER);
        yield return www;

        if (string.IsNullOrEmpty(www.error) == false)
        {
            // The handler still runs on failure, with a null bundle, and busy is cleared first so
            // it can start another Fetch.
            Debug.Log("FAILURE: " + www.error);
            isBusy = false;
            assetBundleHandler(clientId, null);
            yield break;
        }

        AssetBundle loadedBundle = www.assetBundle;
        assetBundleHandler(clientId, loadedBundle);

        isBusy = false;
    }
}
