using UnityEngine;

/// <summary>
/// Guarantees that the GetComponent call in Probe finds a ReflectionProbe.
/// </summary>
[RequireComponent(typeof(ReflectionProbe))]
public class ReflectionProbeUpdater : MonoBehaviour
{
    protected ReflectionProbe probe;

    // Hardcoded Resolutions for Reflection Probes, these can be used to change performance on the application
    public int HighResolutionProbeSize = 512;
    public int MediumResolutionProbeSize = 128;
    public int LowResolutionProbeSize = 64;

    #region Private methods

    /// <summary>
    /// Monobehavior methods
    /// </summary>
    private void OnEnable()
    {
        // Subscribe to environment change event
        ReflectionProbeHelper.OnProbeSurfacesUpdated += HandleProbeSurfacesChanged;      
    }

    /// <summary>
    /// Pairs with OnEnable, so the static delegate never calls an updater that is disabled or
    /// destroyed.
    /// </summary>
    private void OnDisable()
    {
        // Unsubscribe to environment change event
        ReflectionProbeHelper.OnProbeSurfacesUpdated -= HandleProbeSurfacesChanged;
    }

    private void HandleProbeSurfacesChanged()
    {
        // Render another snapshot of this room
        Probe.RenderProbe();
    }
    #endregion

    #region Protected methods

    protected ReflectionProbe Probe
    {
        get
        {
            // The resolution is chosen only on first access, so a later change to device quality
            // does not reach an already cached probe.
            if (probe == null)
            {
                probe = gameObject.GetComponent<ReflectionProbe>();

                if (ApplicationConfig.CurrentDeviceQuality == ApplicationConfig.DeviceQuality.LOW)
                {
                    probe.resolution = LowResolutionProbeSize;
                }
                else if (ApplicationConfig.CurrentDeviceQuality == ApplicationConfig.DeviceQuality.MEDIUM)
                {
                    probe.resolution = MediumResolutionProbeSize;
                }
                else
                {
                    probe.resolution = HighResolutionProbeSize;
                }
            }

            return probe;
        }
    }
    #endregion
}
