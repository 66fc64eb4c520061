/*
 * Shows a paged feature introduction at most once per app session across all instances. It stops
 * offering it after NumShowsLifetime hides, and once seen, while
 * ApplicationModel.DaysSinceLastSession is below NumberOfInactiveDaysToReintroduce. Show sets the
 * session flag. Hide, called directly or on reaching page 3, records the count and time in
 * LocalData under DataKey-specific keys and fires OnFeatureHidden. Paginator toggles drive the
 * scroll snap.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class FeatureIntroducerController : MonoBehaviour
{
    public delegate void FeatureIntroHidden(FeatureIntroducerController source);

    protected FeatureIntroHidden onHidden;

    public FeatureIntroHidden OnFeatureHidden { get { return onHidden; } set { onHidden = value; } }

    public UnityEngine.UI.Extensions.HorizontalScrollSnap PagesController;

    /// <summary>
    /// Static, so showing any one introducer blocks all of them for the rest of the session.
    /// </summary>
    private static bool ShownInThisSession = false;

    private const string LOCAL_DATA_PREFIX_TIMES_SHOWN = "FeatureIntroTimesShown";
    private const string LOCAL_DATA_PREFIX_TIME_LAST_SHOWN = "FeatureIntroLastTime";

    public string DataKey = string.Empty;
    public int NumShowsLifetime = 10;

    public int NumberOfInactiveDaysToReintroduce = 7;

    public GameObject Paginator;

    protected List<Toggle> pageButtons;

    private void Start()
    {
        if(Paginator != null){
            pageButtons = new List<Toggle>();
            for (int a = 0; a < Paginator.transform.childCount; a++)
            {
                Toggle button = Paginator.transform.GetChild(a).GetComponent<Toggle>();
                if (button != null){
                    pageButtons.Add(button);
                    button.onValueChanged.AddListener(HandleToggleChanged);
                }
            }
        }
    }

    private void HandleToggleChanged(bool value){
        // Ignored while the scroll snap is mid-transition. When a toggle turns on, the index of
        // the first toggle that is on gives the page to go to.
        if (PagesController._lerp)
            return;
        if (value && pageButtons != null){
            for (var i = 0; i < pageButtons.Count; i++)
            {
                if (pageButtons[i].isOn){
                    if (PagesController.CurrentPage != i)
						PagesController.GoToScreen(i);
                    break;
                }
            }
        }
    }

    public void Hide()
    {
        if (!gameObject.activeSelf)
            return;
        // The count grows on hide, not on show, so a shown introduction that never hides does not
        // count towards NumShowsLifetime.
        int timesShown = Singleton<LocalData>.Instance.GetInt(LocalDataKeyTimesShown, 0) + 1;
        Singleton<LocalData>.Instance.SetInt(LocalDataKeyTimesShown, timesShown);

        int now = UTCSeconds();
        Singleton<LocalData>.Instance.SetInt(LocalDataKeyLastTimeShown, now);

        gameObject.SetActive(false);
        if (onHidden != null)
        {
            onHidden(this);
        }
    }

    public void PageControllerPageChanged(int PageNo)
    {
        // Reaching page 3 or later hides the introduction, which also records the showing.
        if (PageNo >= 3)
            Hide();
    }

    private int UTCSeconds()
    {
        // Seconds are counted from 2000 rather than 1970, so the 32 bit value overflows later.
        var epoch = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return (int)(DateTime.UtcNow - epoch).TotalSeconds;
    }
    
    public bool Show(bool force=false)
    {
        if (!force && !CanShow)
            return false;

        gameObject.SetActive(true);
        FeatureIntroducerController.ShownInThisSession = true;

        return true;
    }

 
    public bool CanShow
    {
        get
        {
            int timesShown = Singleton<LocalData>.Instance.GetInt(LocalDataKeyTimesShown, 0);
            if (FeatureIntroducerController.ShownInThisSession)
                return false;
            if (timesShown >= NumShowsLifetime)
                return false;
            // Example: timesShown 2 with 3 days since the last session and the default of 7 keeps
            // it hidden; a never-shown introduction skips this check.
            if (timesShown > 0 && ApplicationModel.DaysSinceLastSession < NumberOfInactiveDaysToReintroduce)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Each DataKey gets its own counter and timestamp keys.
    /// </summary>
    private string LocalDataKeyTimesShown { get { return LOCAL_DATA_PREFIX_TIMES_SHOWN + "-" + DataKey; } }
    private string LocalDataKeyLastTimeShown { get { return LOCAL_DATA_PREFIX_TIME_LAST_SHOWN + "-" + DataKey; } }
}
