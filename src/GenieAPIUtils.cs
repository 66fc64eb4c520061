/*
 * Builds unsent UnityWebRequest objects for the server API, all rooted at the configured
 * ApiUrlBase. Each factory first makes the path start and end with "/". It then adds an
 * app_identifier query value holding the escaped bundle identifier. The GET overloads can also add
 * escaped query pairs, while the POST overloads send fields in a form body. AddListToForm fills
 * such a form with repeated array-style fields before it is passed to ApiPostRequest.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;
using Newtonsoft.Json;
using TMPro;

/// <summary>
/// Provides helper methods related to server API requests.
/// </summary>
public class GenieAPIUtils
{
    /// <summary>
    /// Factory to return a GET request with the url base.
    /// </summary>
    /// <returns>The request.</returns>
    /// <param name="path">Path.</param>
    public static UnityWebRequest ApiRequest(string path)
    {
        // The path must be non-empty, since Substring throws on an empty string; "users" ends up
        // as "/users/", giving base + "/users/?app_identifier=...".
        if (path.Substring(0, 1) != "/")
        {
            path = "/" + path;
        }
        if (path.Substring(path.Length - 1, 1) != "/")
        {
            path = path + "/";
        }

        // Escaping keeps reserved characters in the bundle identifier from breaking the query
        // string.
        string bundleIdentifier = WWW.EscapeURL(Application.bundleIdentifier);
        string platformSuffix = "?app_identifier=" + bundleIdentifier;

        UnityWebRequest request = UnityWebRequest.Get(
                            Singleton<ServiceConfiguration>
                            .Instance.ApiUrlBase + path + platformSuffix);

        return request;
    }
    
    /// <summary>
    /// Factory to return a GET request with the url base and query parameters.
    /// </summary>
    /// <returns>The request.</returns>
    /// <param name="path">Path.</param>
    public static UnityWebRequest ApiRequest(string path, Dictionary<string, string> parameters)
    {
        if (path.Substring(0, 1) != "/")
        {
            path = "/" + path;
        }
        if (path.Substring(path.Length - 1, 1) != "/")
        {
            path = path + "/";
        }

        string bundleIdentifier = WWW.EscapeURL(Application.bundleIdentifier);
        string platformSuffix = "?app_identifier=" + bundleIdentifier;

        // add all the parameters into our url query
        foreach(KeyValuePair<string, string> dictionaryEntry in parameters)
        {
            // Keys and values are escaped and appended after app_identifier in dictionary
            // enumeration order, so {page: "2"} yields "?app_identifier=x&page=2".
            platformSuffix += "&" + WWW.EscapeURL(dictionaryEntry.Key) + "=" + WWW.EscapeURL(dictionaryEntry.Value);
        }
        
        UnityWebRequest request = UnityWebRequest.Get(
                            Singleton<ServiceConfiguration>
                            .Instance.ApiUrlBase + path + platformSuffix);

        return request;
    }
    
    public static UnityWebRequest ApiPostRequest( string path, Dictionary<string, string> parameters )
    {
        if (path.Substring(0, 1) != "/")
        {
            path = "/" + path;
        }
        if (path.Substring(path.Length - 1, 1) != "/")
        {
            path = path + "/";
        }

        string bundleIdentifier = WWW.EscapeURL(Application.bundleIdentifier);
        string platformSuffix = "?app_identifier=" + bundleIdentifier;

        WWWForm form = new WWWForm();
        foreach(KeyValuePair<string,string> dictionaryEntry in parameters)
        {
            // Parameters travel in the POST body, so the URL query carries only app_identifier.
            form.AddField(dictionaryEntry.Key, dictionaryEntry.Value);
        }

        string url = Singleton<ServiceConfiguration>
            .Instance.ApiUrlBase + path + platformSuffix;
        UnityWebRequest request = UnityWebRequest.Post(url, form);
        return request;

    }

    /// <summary>
    /// Accepts a form built by the caller, such as one filled through AddListToForm.
    /// </summary>
    public static UnityWebRequest ApiPostRequest(string path, WWWForm form)
    {
        if (path.Substring(0, 1) != "/")
        {
            path = "/" + path;
        }
        if (path.Substring(path.Length - 1, 1) != "/")
        {
            path = path + "/";
        }

        string bundleIdentifier = WWW.EscapeURL(Application.bundleIdentifier);
        string platformSuffix = "?app_identifier=" + bundleIdentifier;

        string url = Singleton<ServiceConfiguration>
            .Instance.ApiUrlBase + path + platformSuffix;
        UnityWebRequest request = UnityWebRequest.Post(url, form);
        return request;

    }

    public static void AddListToForm(string key, List<string> values, ref WWWForm form)
    {
        // Key "ids" with ["a", "b"] adds two fields both named "ids[]"; an empty list adds none.
        string arrayKey = key + "[]";
        foreach (string entry in values)
        {
            form.AddField(arrayKey, entry);
        }
    }
}
