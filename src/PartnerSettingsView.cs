/*
 * Settings screen for partner mode. It validates an entered code, toggles or clears partner mode
 * through PartnerModeHelper, and shows the matching controls after every change. It also caches
 * every favorite product in a coroutine, counting completions in callbacks to drive the progress
 * text. It listens to ServerObject cache messages only while active. Leaving the screen clears the
 * model cache, and asks for confirmation first if caching is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IO.Swagger.Model;

public class PartnerSettingsView : ViewController
{

    /// <summary>
    /// Holds the state last read by UpdateControlsForState.
    /// </summary>
    protected PartnerModeHelper.PartnerState latestState;
    public string PartnerContactEmail = "support@partner-contact.example";
    public string PartnerContactSubject = "Interest in Genie platform partnership";
    public string PartnerContactMessage = "Please tell us below the best person and method to use to contact you...";
    public GameObject PartnerModeControlsEnter;
    public GameObject PartnerModeControlsToggle;
    public GameObject PartnerAccessControlsContact;
    public GameObject PartnerAccessControlsClear;
    public Button PartnerModeOnButton;
    public Button PartnerModeOffButton;
    public Text VersionText;
    public InputField CodeInputText;
    public Text CacheFeedbackText;

    /// <summary>
    /// Names are only removed here, as products finish caching; any that remain are logged on
    /// leaving.
    /// </summary>
    protected List<string> namesToCache = new List<string>();
    /// <summary>
    /// Blocks a second caching run; cleared when the count of finished products reaches the total.
    /// </summary>
    protected bool isCaching = false;
    protected int numCached;
    protected int numToCache;

    public override void WillBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.WillBecomeActiveView(transitionDirection);

        UpdateControlsForState();

        VersionText.text = "Version: " + Application.version + " (" + Singleton<ServiceConfiguration>.Instance.AppVersion + ")";

        // The static event is subscribed here and removed in WillResignActiveView, so it only
        // updates this screen while it is active.
        ServerObject.OnCacheMessage += HandleCacheUpdate;
    }

    public override void WillResignActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.WillResignActiveView(transitionDirection);

        ServerObject.OnCacheMessage -= HandleCacheUpdate;
    }

    void HandleCacheUpdate(string update)
    {
        // Shows progress followed by the latest server message, such as "Caching 2 of 5" with the
        // message on the next line, until all are done.
        if (numCached == numToCache)
        {
            CacheFeedbackText.text = " Caching Completed";
        }
        else
        {
            CacheFeedbackText.text = " Caching " + numCached + " of " + numToCache + "\n" + update;
        }
    }

    public void ValidateCode()
    {
        if (PartnerModeHelper.ValidatePartnerMode(CodeInputText.text))
        {
            PartnerModeHelper.SetPartnerModeEnabled(true);
            UpdateControlsForState();
        }
        else
        {
            Singleton<ApplicationModel>.Instance.ShowAlert("Code not found. Please make sure you are connected to the internet and try again. NOTE: Codes are case sensitive.", "OK");

        }
    }

    public void TogglePartnerModePressed(bool enableMode)
    {
        PartnerModeHelper.SetPartnerModeEnabled(enableMode);
        UpdateControlsForState();
    }

    public void RemovePartnerModeButtonPressed()
    {
        PartnerModeHelper.ClearPartnerMode();
        UpdateControlsForState();
    }

    public void ContactUsPressed()
    {
        // EscapeURL encodes spaces as '+', which mail clients show literally in a mailto link, so
        // they are turned into %20; for example "best person" becomes "best%20person". A literal
        // '+' in the text is already encoded as %2B, so the replace leaves it alone.
        string escapedSubject = WWW.EscapeURL(PartnerContactSubject).Replace("+", "%20");
        string escapedBody = WWW.EscapeURL(PartnerContactMessage).Replace("+", "%20");
        Application.OpenURL("mailto:" + PartnerContactEmail + "?subject=" + escapedSubject + "&body=" + escapedBody);
    }

    public void CacheFavoritesButtonPressed()
    {
        if (isCaching)
        {
            return;
        }
        namesToCache.Clear();
        isCaching = true;
        List<Product> favorites = Singleton<GenieDataLibrary>.Instance.GetFavoriteProducts(new ProductFilter());
        numCached = 0;
        numToCache = favorites.Count;
        CacheFeedbackText.text = " Caching " + numCached + " of " + numToCache;

        // With no favorites the run ends at once, since no callback would ever reset isCaching.
        if (numToCache == 0)
        {
            CacheFeedbackText.text = " Caching Completed";
            isCaching = false;
            return;
        }

        StartCoroutine(CacheFavorites(favorites));
    }

    IEnumerator CacheFavorites(List<Product> favorites)
    {
        foreach (Product p in favorites)
        {
            // Set by the callback; if caching finishes synchronously, the loop moves on without
            // waiting.
            bool objectCached = false;
            p.Cache(ServerObject.CacheLevel.Full, () =>
            {
                numCached++;
                CacheFeedbackText.text = " Caching " + numCached + " of " + numToCache;
                namesToCache.Remove(p.FriendlyName);
                objectCached = true;
                if (numCached == numToCache)
                {
                    CacheFeedbackText.text = " Caching Completed";
                    isCaching = false;
                }
            });
            // Otherwise the coroutine waits 0.1 s before starting the next product. It does not
            // wait for this one to finish, so several can be in flight, and completion is tracked
            // only by numCached.
            if (!objectCached)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    private void UpdateControlsForState()
    {
        latestState = PartnerModeHelper.GetPartnerState();
        // Unset shows code entry and contact. Available and On both show the toggle and clear
        // controls, with Available showing the off button and On showing the on button. Any other
        // state leaves the controls as they were.
        switch (latestState)
        {
            case PartnerModeHelper.PartnerState.PartnerModeUnset:
                PartnerModeControlsEnter.SetActive(true);
                PartnerAccessControlsContact.SetActive(true);
                PartnerModeControlsToggle.SetActive(false);
                PartnerAccessControlsClear.SetActive(false);
                break;
            case PartnerModeHelper.PartnerState.PartnerModeAvailable:
                PartnerModeControlsEnter.SetActive(false);
                PartnerAccessControlsContact.SetActive(false);
                PartnerModeControlsToggle.SetActive(true);
                PartnerAccessControlsClear.SetActive(true);
                PartnerModeOnButton.gameObject.SetActive(false);
                PartnerModeOffButton.gameObject.SetActive(true);
                break;
            case PartnerModeHelper.PartnerState.PartnerModeOn:
                PartnerModeControlsEnter.SetActive(false);
                PartnerAccessControlsContact.SetActive(false);
                PartnerModeControlsToggle.SetActive(true);
                PartnerAccessControlsClear.SetActive(true);
                PartnerModeOnButton.gameObject.SetActive(true);
                PartnerModeOffButton.gameObject.SetActive(false);
                break;
        }
    }

    public override void TransitionBack()
    {
        if (namesToCache.Count > 0)
        {
            string text = "missing these: ";
            foreach (string s in namesToCache)
            {
                text += s + ", ";
            }
            Debug.LogWarning(text);
        }
        // While caching, the user must confirm: Cancel stays on the screen, and Leave clears the
        // model cache before going back. Both leaving paths clear the cache.
        if (isCaching)
        {
            Singleton<ApplicationModel>.Instance.ShowAlert("You are still caching Favorites. \nAre you sure you want to leave?.",
                                                          "Cancel",
                                                          () => { },
                                                          "Leave",
                                                          () =>
            {
                Singleton<GenieDataLibrary>.Instance.ModelCache.ClearCache();
                base.TransitionBack();
            });
        }
        else
        {
            Singleton<GenieDataLibrary>.Instance.ModelCache.ClearCache();
            base.TransitionBack();
        }
    }
}
