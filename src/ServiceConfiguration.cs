using UnityEngine;

/// <summary>
/// Where the app's server is and how this build presents itself (environment, version, build info).
/// The host points ApiUrlBase at the server.
/// </summary>
public class ServiceConfiguration : Singleton<ServiceConfiguration>
{
    private const string ProductionEnvironment = "production";

    public string Environment = ProductionEnvironment;

    /// <summary>
    /// Base URL of the Genie API, without a trailing slash; set by the host.
    /// </summary>
    public string ApiUrlBase = string.Empty;

    /// <summary>
    /// Build number, compared with the server's minimum version for the forced update.
    /// </summary>
    public int AppVersion = 1;

    public bool ShowBuildInfo;

    public bool AllowSubstanceTweaks;

    public string TermsAndConditionsURL = string.Empty;

    public string BuildVersionDisplayString
    {
        get { return Environment + " " + Application.version + " (" + AppVersion + ")"; }
    }

    /// <summary>
    /// Brands and treatments marked invisible are shown outside production only.
    /// </summary>
    public bool AllowHiddenTreatments()
    {
        return Environment != ProductionEnvironment;
    }
}
