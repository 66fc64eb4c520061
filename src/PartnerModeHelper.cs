using UnityEngine;
using IO.Swagger.Model;
using System.Collections.Generic;

/// <summary>
/// Partner mode helper handles saving partner state and evaluating validation codes
/// Also includes helper functions to modify app behaviour in Partner Mode
/// </summary>
public static class PartnerModeHelper
{

    #region Constants

    public delegate void PartnerModeStateChangeHandler();


    /// <summary>
    /// These are LocalData keys; renaming them loses any partner state already stored.
    /// </summary>
    private const string KEY_PARTNER_ID = "PartnerModeId";
    private const string KEY_PARTNER_ENABLED = "PartnerModeEnabled";

    public enum PartnerState
    {
        PartnerModeUnset,
        PartnerModeAvailable,
        PartnerModeOn,
        
    }

    #endregion

#region Events

    public static PartnerModeStateChangeHandler OnPartnerModeStateChanged;

    #endregion

#region Functions

    /// <summary>
    /// Checks the partner state from local data library
    /// </summary>
    /// <returns>The partner state.</returns>
    public static PartnerState GetPartnerState()
    {
        // A stored id counts only while the data library still has that brand; otherwise the state
        // reads as unset.
        string storedPartnerId = Singleton<LocalData>.Instance.GetString(KEY_PARTNER_ID, string.Empty);
        if (string.IsNullOrEmpty(storedPartnerId))
        {
            return PartnerState.PartnerModeUnset;
        }
        // Partner unset
        Brand partnerBrand = Singleton<GenieDataLibrary>.Instance.GetBrand(storedPartnerId);
        if (partnerBrand == null)
        {
            return PartnerState.PartnerModeUnset;
        }

        // The enabled flag is only consulted once a valid partner id exists.
        bool partnerEnabled = Singleton<LocalData>.Instance.GetBool(KEY_PARTNER_ENABLED, false);
        if (partnerEnabled)
        {
            return PartnerState.PartnerModeOn;
        }
        return PartnerState.PartnerModeAvailable;
    }

    /// <summary>
    /// Checks a validation code against the library and saves a new Id if matched
    /// </summary>
    /// <returns><c>true</c>, if partner mode was validated, <c>false</c> otherwise.</returns>
    /// <param name="code">Validation Code to evaluate</param>
    public static bool ValidatePartnerMode(string code)
    {
        if (string.IsNullOrEmpty(code))
            return false;

        List<Brand> allBrands = Singleton<GenieDataLibrary>.Instance.AllBrands();
        foreach (var brand in allBrands)
        {
            // The first brand whose FilterCode matches wins. A match only stores the id; it does
            // not switch partner mode on.
            if (code.Equals(brand.FilterCode))
            {
                Singleton<LocalData>.Instance.SetString(KEY_PARTNER_ID, brand.Id);
                // Listeners are notified after the id is saved, so they read the new state.
                if (OnPartnerModeStateChanged != null)
                    OnPartnerModeStateChanged();

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clears the partner mode.
    /// </summary>
    /// <returns><c>true</c>, if partner mode was cleared, <c>false</c> otherwise.</returns>
    public static bool ClearPartnerMode()
    {
        // Clearing removes only the id. The enabled flag stays stored, so a later successful
        // validation goes straight to PartnerModeOn.
        if (GetPartnerState() == PartnerState.PartnerModeUnset)
        {
            return false;
        }

        Singleton<LocalData>.Instance.SetString(KEY_PARTNER_ID, string.Empty);
        if (OnPartnerModeStateChanged != null)
            OnPartnerModeStateChanged();

        return true;
    }

    /// <summary>
    /// Sets the partner mode enabled.
    /// </summary>
    /// <returns><c>true</c>, if partner mode enabled was set, <c>false</c> otherwise.</returns>
    /// <param name="enabled">If set to <c>true</c> enabled.</param>
    public static bool SetPartnerModeEnabled(bool enabled)
    {
        // Enabling requires a valid stored partner; otherwise nothing is saved and listeners are
        // not notified.
        if (GetPartnerState() == PartnerState.PartnerModeUnset)
        {
            return false;
        }

        Singleton<LocalData>.Instance.SetBool(KEY_PARTNER_ENABLED, enabled);
        if (OnPartnerModeStateChanged != null)
            OnPartnerModeStateChanged();
        return true;
    }

    /// <summary>
    /// Gets the saved Brand from the library if any
    /// </summary>
    /// <returns>The partner mode brand.</returns>
    public static Brand GetPartnerModeBrand()
    {
        // Returns null both when no id is stored and when the library no longer has that brand.
        if (GetPartnerState() == PartnerState.PartnerModeUnset)
        {
            return null;
        }
        string storedPartnerId = Singleton<LocalData>.Instance.GetString(KEY_PARTNER_ID, string.Empty);
        if (string.IsNullOrEmpty(storedPartnerId))
        {
            return null;
        }
        return Singleton<GenieDataLibrary>.Instance.GetBrand(storedPartnerId);
    }

    #endregion

}
