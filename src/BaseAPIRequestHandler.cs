using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.Networking;
using IO.Swagger.Api;
using IO.Swagger.Model;

/*
 * Convenient access object for fetching api results from the server.
 */

public class BaseAPIRequestHandler<T> : IAPIRequestHandler<T> where T : APIResult
{
	// Api requested relative file path.
	protected string apiPath;

	// Api GET parameters.
	protected Dictionary<string, string> apiParams;

	// POST form data.
	protected WWWForm apiForm;

	// Actual request result data.
	protected T apiResult;

	// Callback for when request has completed OK.
	protected Action<bool, IAPIRequestHandler<T>> responseHandler;

	// Access to continuations from http request handling.
	protected MonoBehaviour requestRunner;

	// Busy flag- true if currently processing.
	protected bool busy;
	
	// Parameters for this specific api request.
	public BaseAPIRequestHandler(MonoBehaviour requestRunner, string apiPath, Dictionary<string, string> apiParams = null, Action<bool, IAPIRequestHandler<T>> responseHandler = null)
	{
		this.requestRunner = requestRunner;

		this.apiPath = apiPath;
		this.apiParams = apiParams;

		SetResponseHandler(responseHandler);
	}
	
	// Fetch an API request translated to a the other's parameters.
	public BaseAPIRequestHandler(BaseAPIRequestHandler<T> original)
	{
		// Only path, params and runner are copied; form, result and response handler start empty.
		requestRunner = original.requestRunner;
		apiPath = original.apiPath;
		apiParams = original.apiParams;
	}

	public WWWForm APIForm
	{
		get
		{
			return apiForm;
		}
		set
		{
			apiForm = value;
		}
	}
	
	public T Result
	{
		get
		{
			return apiResult;
		}
	}

	// Check if request is currently being processed.
	public bool IsBusy()
	{
		return busy;
	}

	// Fetches api result data from server.
	public void Fetch()
	{
		if(busy)
			return;
		
		busy = true;
		// Busy blocks overlapping fetches; calls during a request do nothing.
		requestRunner.StartCoroutine(FetchFromServer());
	}
	
	public void DiscardResult()
	{
		apiResult = null;
	}

	protected bool ResultOK()
	{
		// A result without an Error object counts as failure; only code 0 passes.
		return Result != null && Result.Error != null && Result.Error.Code == 0;
	}
	
	// Sets the delegate for this specific request result receipt.
	public void SetResponseHandler(Action<bool, IAPIRequestHandler<T>> responseHandler)
	{
		this.responseHandler = responseHandler;
	}

	// Actual data fetch thread.
	private IEnumerator FetchFromServer()
	{
		UnityWebRequest wwwRequest = null;
		// A form makes the request a POST and takes priority over any GET parameters.
		if(APIForm != null)
		{
			wwwRequest = GenieAPIUtils.ApiPostRequest(apiPath, APIForm);
		}
		else if(apiParams == null)
		{
			wwwRequest = GenieAPIUtils.ApiRequest(apiPath);
		}
		else
		{
			wwwRequest = GenieAPIUtils.ApiRequest(apiPath, apiParams);
		}

		// The coroutine resumes once the request finishes, whether it succeeded or not.
		yield return wwwRequest.Send();
		try
		{
			string json = wwwRequest.downloadHandler.text;
			apiResult = (T) JsonConvert.DeserializeObject(json, typeof(T));
            if(apiResult == null)
            {
                Debug.LogError("Failed to deserialize results from " + apiPath + " As a " + typeof(T));
            }
		}
		catch (Exception ex)
		{
			Debug.LogWarning(">>>> Exception when retrieving from: "+wwwRequest.url+"("+typeof(T)+") from server: "+ex+"). Full text from server: "+wwwRequest.downloadHandler.text);
		}
		
		// Same rule as ResultOK: success needs a parsed result carrying an Error with code 0.
		bool success = apiResult != null && apiResult.Error != null && apiResult.Error.Code == 0;
		if (success)
		{
			if (responseHandler != null)
			{
				responseHandler(success, this);
			}
		}
		else
		{
			if (responseHandler != null)
			{
				responseHandler(success, this);
			}
		}
		// Cleared only after the handler runs, so a Fetch called from inside the handler is
		// ignored.
		busy = false;
	}
}
