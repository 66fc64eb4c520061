/*
 * Supplies one AppClient to callers by checking memory first, then a local JSON cache, then an API
 * request. Callers register through GetAppClient, and each response stores the parsed client,
 * saves it to the cache, and calls and clears all queued callbacks.
 */
using System;
using IO.Swagger.Model;
using UnityEngine;

public class ConcreteAppClientProvider : IAppClientProvider {

	protected AppClient appClient;
	protected string cacheKey = "app-client";
	protected LocalJsonCacher<AppClient> cacher;
	protected OneArgumentActionCallbackQueue<AppClient> appClientListeners;
	protected BaseAPIRequestHandler<AppClientAPIResult> requestHandler;
	
	public ConcreteAppClientProvider (MonoBehaviour runner, string cacheKey) {
		this.cacheKey = cacheKey;
		requestHandler = new BaseAPIRequestHandler<AppClientAPIResult> (runner, "app_client", null, OnAppClientRetrieved);
	}

	protected LocalJsonCacher<AppClient> Cacher {
		get {
			if (cacher == null) {
				cacher = new LocalJsonCacher<AppClient> (cacheKey);
			}
			return cacher;
		}
	}

	protected OneArgumentActionCallbackQueue<AppClient> AppClientListeners {
		get {
			if (appClientListeners == null) {
				appClientListeners = new OneArgumentActionCallbackQueue<AppClient> ();
			}
			return appClientListeners;
		}
	}

	public void GetAppClient (Action<AppClient> onClientAvailable, bool force = false) {
		
		// A client in memory is passed on at once, and only force goes on to queue the callback
		// for a fresh fetch, which calls it a second time.
		if (HaveClient()) {
			onClientAvailable (appClient);
			if(!force){
				return;
			}
		}
		else if (Cacher.HaveCache()) {
			AppClient client = new AppClient ();
			if (Cacher.Load(ref client)) {
				appClient = client;
				onClientAvailable(appClient);
			}
		}
		
		// A cached client is handed over and still refreshed, and a fetch starts only when Add
		// returns true.
		if (AppClientListeners.Add (onClientAvailable)) {
			requestHandler.Fetch();
		}
	}

	public bool HaveClient () {
		return appClient != null;
	}

	void OnAppClientRetrieved (bool success, IAPIRequestHandler<AppClientAPIResult> handler) {

		if (success) {
			appClient = new AppClientResultParser ().GetDataObject(handler.Result);
			Cacher.Save(appClient);
		}

		// After a failed request, waiting callbacks still receive the previous client, which may
		// be null.
		AppClientListeners.CallAndClear (appClient);

	}


}
