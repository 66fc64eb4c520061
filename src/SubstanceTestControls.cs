/*
 * A test panel of toggles and sliders for tuning substance rendering. It reads the current control
 * values into a SubstanceConfig, enables or disables the tuning controls together, asks the room
 * painter to repaint, and shares a screenshot with a text summary of the values.
 */
using IO.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

public class SubstanceTestControls : MonoBehaviour
{
    public GameObject PaintingTestUI;
    public Toggle UseSubstancesToggle;
    public Toggle UseLightsToggle;
    public Slider SeamDepthSlider;
    public Slider NormalMapStrengthSlider;
    public Slider HeightMapStrengthSlider;
    public Slider MetallicMapStrengthSlider;
    public Slider RoughnessMapStrengthSlider;
    public Toggle NormalMapFromNoiseToggle;
    public Toggle ForceUseStandardShaderToggle;
    public Slider MetallicSlider;
    public Slider GlossinessSlider;
    public Slider MapScales;
    public Slider MipMapBiasSlider;

    /// <summary>
    /// Builds a new object on each read. MapScales, MipMapBias and the two use toggles are not part
    /// of it.
    /// </summary>
    public SubstanceConfig SubstanceConfigFromSettings
    {
        get
        {
            SubstanceConfig ret = new SubstanceConfig()
            {
                UseNoiseForMaps = NormalMapFromNoiseToggle.isOn,
                SeamDepth = SeamDepthSlider.value,
                Glossiness = GlossinessSlider.value,
                Metallic = MetallicSlider.value,
                NormalMapStrength = NormalMapStrengthSlider.value,
                HeightMapStrength = HeightMapStrengthSlider.value,
                MetallicMapStrength = MetallicMapStrengthSlider.value,
                RoughnessMapStrength = RoughnessMapStrengthSlider.value
            };
            return ret;
        }
    }


    public bool ForceUseStandardShader
    {
        get
        {
            // Read directly from the toggle each time, so it reflects the current UI state.
            return ForceUseStandardShaderToggle.isOn;
        }
    }

    public void ToggleSubstanceTestControlsVisibility (bool shouldBeVisible)
    {
        PaintingTestUI.SetActive(shouldBeVisible);
    }

    public void RerenderRoom()
    {
        Singleton<ProjectEditor>.Instance.RoomPainter.RepaintRoomAfterFilterUpdate();
    }

    /// <summary>
    /// The flag is ignored, and any change just repaints the room.
    /// </summary>
    public void UseGenieSubstanceShader(bool isSelected)
    {
        RerenderRoom();
    }

    /// <summary>
    /// UseSubstancesToggle, UseLightsToggle and ForceUseStandardShaderToggle stay interactable.
    /// Only the tuning controls follow the flag.
    /// </summary>
    public void UseSubstancesToggleSelected(bool isSelected)
    {
        this.SeamDepthSlider.interactable = isSelected;
        this.NormalMapStrengthSlider.interactable = isSelected;
        this.HeightMapStrengthSlider.interactable = isSelected;
        this.MetallicMapStrengthSlider.interactable = isSelected;

        this.RoughnessMapStrengthSlider.interactable = isSelected;
        this.NormalMapFromNoiseToggle.interactable = isSelected;
        this.MapScales.interactable = isSelected;
        this.GlossinessSlider.interactable = isSelected;
        this.MetallicSlider.interactable = isSelected;
        this.MipMapBiasSlider.interactable = isSelected;
    }

    public void SendValues()
    {
        int width = Screen.width;
        int height = Screen.height;
        // Height over width, for example 1536/2048 = 0.75.
        float aspectRatio = (float)Screen.height / (float)Screen.width;
        // The longer side is capped at 1024 and the aspect ratio kept. For 2048x1536, width
        // becomes 1024 and height floor(0.75*1024) = 768. For 1080x1920, height becomes 1024 and
        // width floor(1024/1.7778) = 576.
        if (Screen.width > 1024 || Screen.height > 1024)
        {
            if (Screen.width > Screen.height)
            {
                width = 1024;
                height = Mathf.FloorToInt(aspectRatio * width);
            }
            else
            {
                height = 1024;
                width = Mathf.FloorToInt(height / aspectRatio);
            }
        }
        // Passes the full screen size along with the capped output size. The callback receives the
        // saved file path.
        StartCoroutine(Singleton<ApplicationModel>.Instance.TakeScreenshot("SettingsScreenshot.png", Screen.width, Screen.height, width, height, delegate (string screenshotFilePath, Texture2D screenshotTexture, byte[] screenshotBytes)
        {
            // The values are read when the screenshot finishes, not when SendValues was called.
            // Glossiness and Metallic are left out of the text.
            NativeShare.Share(("Here are the substance config settings: \nUse noise for maps: " + NormalMapFromNoiseToggle.isOn + ", \nSeam depth: " + SeamDepthSlider.value + ", \nNormal map strength: " + NormalMapStrengthSlider.value + ", \nHeight map strength: " + HeightMapStrengthSlider.value + ", \nRoughness map strenght: " + RoughnessMapStrengthSlider.value + ", \nMap scales: " + MapScales.value + ", \nMipmap bias: " + MipMapBiasSlider.value), screenshotFilePath, string.Empty, "Substance Config Settigns");
        }));
    }
}
