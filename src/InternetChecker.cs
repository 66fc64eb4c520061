/*
 * Starts a coroutine that requests the service's base URL. When the request ends, it calls
 * onConnected if no error was reported; otherwise it calls onFailed and then raises the static
 * OnFailedInternetConnection event.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Checks that the app's server can be reached, with a request to its base URL.
/// </summary>
public class InternetChecker : Singleton<InternetChecker>
{
    public static event Action OnFailedInternetConnection;

    public void CheckInternet(Action onConnected, Action onFailed)
    {
        StartCoroutine(Check(onConnected, onFailed));
    }

    private IEnumerator Check(Action onConnected, Action onFailed)
    {
        WWW request = new WWW(Singleton<ServiceConfiguration>.Instance.ApiUrlBase);
        yield return request;

        // Success is judged only by an empty error string.
        if (string.IsNullOrEmpty(request.error))
        {
            if (onConnected != null)
            {
                onConnected();
            }
        }
        else
        {
            if (onFailed != null)
            {
                onFailed();
            }
            if (OnFailedInternetConnection != null)
            {
                OnFailedInternetConnection();
            }
        }
    }
}
