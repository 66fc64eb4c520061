/*
 * Read-through cache over PlayerPrefs for bool, float, int and string values, with app counters
 * and flags built on top. Each Get reads PlayerPrefs only the first time a key is asked for with
 * that type, then answers from memory. Each Set writes PlayerPrefs and the cache together, so
 * later Gets see the new value without reading PlayerPrefs again. Each type has its own cache, so
 * reading one key as both int and bool caches two separate values, and bools are stored as the
 * ints 1 and 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalData : Singleton<LocalData>
{
    /// <summary>
    /// Per-instance flag that limits IncrementAppStartCount to one increment for the life of this
    /// object.
    /// </summary>
    private bool hasRecordedAppStart = false;

    private Dictionary<string, bool> boolCache = new Dictionary<string, bool>();
    private Dictionary<string, float> floatCache = new Dictionary<string,float>();
    private Dictionary<string, int> intCache = new Dictionary<string,int>();
    private Dictionary<string, string> stringCache = new Dictionary<string,string>();

    private string AUDIO_PREF_KEY = "AudioMuted";
    private string APP_START_PREF_KEY = "TimesStarted";
    private string APP_EDITED_PREF_KEY = "TimesEdited";
    private string SHARE_PROJECTVIEW_KEY = "ShareProjectView";
    private string USE_METRIC_PREF_KEY = "UseMetricMeasures";

    public LocalData()
    {
    }

    public bool GetUseMetric()
    {
        return GetBool(USE_METRIC_PREF_KEY, false);
    }

    public void SetUseMetric(bool use)
    {
        SetBool(USE_METRIC_PREF_KEY, use);
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public int GetAppStartCount()
    {
        return GetInt(APP_START_PREF_KEY, 0);
    }

    public void IncrementAppStartCount()
    {
        // Repeated calls do nothing. With a stored count of 4, the first call writes 5 and later
        // calls leave it at 5.
        if(hasRecordedAppStart)
            return;

        hasRecordedAppStart = true;
        int count = GetInt(APP_START_PREF_KEY, 0);
        SetInt(APP_START_PREF_KEY, count+ 1);
    }

    public void ClearAppStartCount()
    {
        // Writes 0 rather than deleting the key, so GetAppStartCount returns 0 afterwards.
        SetInt(APP_START_PREF_KEY, 0);
    }

    public int GetAppEditedCount()
    {
        return GetInt(APP_EDITED_PREF_KEY, 0);
    }

    public void IncrementAppEditedCount()
    {
        // The read goes through the int cache, so back-to-back increments build on each other: 2
        // becomes 3, then 4.
        int count = GetInt(APP_EDITED_PREF_KEY, 0);
        count = count + 1;
        SetInt(APP_EDITED_PREF_KEY, count);
    }

    public int GetAppSharedProjectViewCount()
    {
        return GetInt(SHARE_PROJECTVIEW_KEY, 0);
    }

    public void IncrementAppSharedProjectViewCount()
    {
        SetInt(SHARE_PROJECTVIEW_KEY, GetInt(SHARE_PROJECTVIEW_KEY, 0) + 1);
    }

    public void SetAudioMute(bool val)
    {
        SetBool(AUDIO_PREF_KEY, val);
    }

    public bool GetAudioMute()
    {
        return false;
    }

    public string GetString(string key, string defaultVal = "")
    {
        if (!stringCache.ContainsKey(key))
        {
            // The first call's default is cached along with real values. GetInt("x", 5) on a
            // missing key returns 5, and a later GetInt("x", 7) still returns 5.
            string val = PlayerPrefs.GetString(key, defaultVal);
            stringCache[key] = val;
        }
        return stringCache[key];
    }

    public float GetFloat(string key, float defaultVal = 0.0f)
    {
        if( !floatCache.ContainsKey(key) )
        {
            float val = PlayerPrefs.GetFloat(key, defaultVal);
            floatCache[key] = val;
        }
        return floatCache[key];
    }

    public int GetInt(string key, int defaultVal = 0)
    {
        if (!intCache.ContainsKey(key))
        {
            int val = PlayerPrefs.GetInt(key, defaultVal);
            intCache[key] = val;
        }
        return intCache[key];
    }

    public bool GetBool(string key, bool defaultVal = false)
    {
        if (!boolCache.ContainsKey(key))
        {
            // Any nonzero stored int reads as true; the default is mapped to 1 or 0 before the
            // lookup.
            int val = PlayerPrefs.GetInt(key, defaultVal ? 1 : 0);
            boolCache[key] = val!=0;
        }
        return boolCache[key];
    }

    public void SetBool(string key, bool val)
    {
        // Writes the int form to PlayerPrefs and the bool to the cache, keeping both views of the
        // key in step.
        PlayerPrefs.SetInt(key, val ? 1 : 0);
        boolCache[key] = val;
    }

    public void SetInt(string key, int val)
    {
        PlayerPrefs.SetInt(key, val);
        intCache[key] = val;
    }

    public void SetFloat(string key, float val)
    {
        PlayerPrefs.SetFloat(key, val);
        floatCache[key] = val;
    }

    public void SetString(string key, string val)
    {
        PlayerPrefs.SetString(key, val);
        stringCache[key] = val;
    }
}
