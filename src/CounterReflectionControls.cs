using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counter reflection controls. Used to dynamically control the reflective
/// values of counters in this specific project.
/// </summary>
public class CounterReflectionControls : MonoBehaviour
{
    /// <summary>
    /// Slider to control skybox reflection value.
    /// </summary>
    public Slider SkyboxReflectionSlider;
    /// <summary>
    /// Slider to control counter smoothness value.
    /// </summary>
    public Slider CounterSmoothnessSlider;
    /// <summary>
    /// Text component for HDRI skybox reflection value.
    /// </summary>
    public Text SkyboxReflectionValue;
    /// <summary>
    /// Text component for counter smoothness value.
    /// </summary>
    public Text CounterSmoothnessValue;

    /// <summary>
    /// HDRI skybox cubemap.
    /// </summary>
    public Cubemap HDRISkybox;
    /// <summary>
    /// Room skybox cubemap.
    /// </summary>
    public Cubemap RoomSkybox;

    /// <summary>
    /// Currently selected counter.
    /// Only one counter can be selected at a time.
    /// </summary>
    private GameObject currentlySelectedCounter;

    /// <summary>
    /// Button to set reflection mode to HDRI skybox.
    /// </summary>
    public void SelectHDRISkyboxButton()
    {
        // RenderSettings is global, so this changes reflections for the whole scene, not only the
        // selected counter.
        RenderSettings.customReflection = HDRISkybox;
    }

    /// <summary>
    /// Button to set reflection mode to room skybox.
    /// </summary>
    public void SelectRoomSkyboxButton()
    {
        RenderSettings.customReflection = RoomSkybox;
    }

    /// <summary>
    /// Update skybox reflection intensity from slider value.
    /// </summary>
    /// <param name="value">Slider value.</param>
    public void UpdateSkyboxReflectionFromSlider(float value)
    {
        // "F2" shows two decimals, e.g. 0.5 becomes "0.50".
        SkyboxReflectionValue.text = value.ToString("F2");
        RenderSettings.reflectionIntensity = value;
    }

    /// <summary>
    /// Update counter smoothness from slider value.
    /// </summary>
    /// <param name="value">Slider value.</param>
    public void UpdateCounterSmoothnessFromSlider(float value)
    {
        CounterSmoothnessValue.text = value.ToString("F2");
        // Search for all board renderers and update their smoothness.
        if (currentlySelectedCounter != null)
        {
            Renderer[] renderers = currentlySelectedCounter.gameObject.GetComponentsInChildren<Renderer>();
            foreach(Renderer renderer in renderers)
            {
                // Renderer.material makes a per-renderer instance, so the shared material keeps
                // its smoothness. _Glossiness is the Standard shader's smoothness property.
                renderer.material.SetFloat("_Glossiness", value);
            }
        }
    }

    /// <summary>
    /// Subscibe to room object selected events.
    /// Set skybox reflection slider to the current reflection intensity.
    /// </summary>
    void OnEnable()
    {
        // Paired with the removal in OnDisable so a disabled panel receives no selection events.
        RoomObjectManager.OnRoomObjectSelected += CounterSelectedHandler;
        // Cleared so the first selection after enabling reads the counter's smoothness again.
        currentlySelectedCounter = null;
        SkyboxReflectionSlider.value = RenderSettings.reflectionIntensity;
        SkyboxReflectionValue.text = SkyboxReflectionSlider.value.ToString("F2");
    }

    void OnDisable()
    {
        RoomObjectManager.OnRoomObjectSelected -= CounterSelectedHandler;
    }

    /// <summary>
    /// Room object selected handler.
    /// Set currently selected counter.
    /// Update counter smoothness slider with smoothness of the counter's renderer.
    /// </summary>
    /// <param name="roomObject">The selected room object.</param>
    void CounterSelectedHandler(RoomObject roomObject)
    {
        // Null or non-counter selections clear the target, so the smoothness slider then changes
        // nothing. The category match is exact and case-sensitive.
        if (roomObject == null || !roomObject.CurrentRoomObjectSelection.Product.Category.Equals("counter"))
        {
            currentlySelectedCounter = null;
            return;
        }
        // Reselecting the same counter leaves the slider untouched.
        if (roomObject.gameObject != currentlySelectedCounter && roomObject.CurrentRoomObjectSelection.Product.Category.Equals("counter"))
        {
            currentlySelectedCounter = roomObject.gameObject;
            // Update counter smoothness with smoothness of the counter's renderer.
            Material material = roomObject.gameObject.GetComponent<Renderer>().material;
            // Setting Slider.value raises onValueChanged; the counter is assigned first so a bound
            // handler targets it.
            CounterSmoothnessSlider.value = material.GetFloat("_Glossiness");
            CounterSmoothnessValue.text = CounterSmoothnessSlider.value.ToString("F2");
        }
    }
}
