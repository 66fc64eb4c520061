/*
 * Edits brightness, warmth and shadows of the current project's default view with one slider whose
 * whole-number steps 0 to 10 map across each filter's range. Dragging previews brightness and
 * warmth through the room camera's TonemappingColorGrading. On release the preview is dropped and
 * the values go to RoomPainter and the room lights, while shadows apply only on release, with a
 * busy message and a rerender. Done writes the values back to the project, Cancel reloads them,
 * and OnDone or OnCancel notifies the owner.
 */
using UnityEngine;
using UnityStandardAssets.CinematicEffects;
using System.Collections.Generic;

public class FilterEditorViewComponent : ViewComponent
{
    public delegate void OnFilterEditingCancelled();
    public event OnFilterEditingCancelled OnCancel;
    
    public delegate void OnFilterEditingDone();
    public event OnFilterEditingDone OnDone;

    private enum FilterMode { NONE, BRIGHTNESS, WARMTH, SHADOWS };
    private FilterMode filterMode = FilterMode.NONE;

    /// <summary>
    /// Reset to enabled defaults on each enable; UpdateColors writes brightness and warmth into it.
    /// </summary>
    TonemappingColorGrading.ColorGradingSettings colorGrading;

    public SliderOnPointerUp controlSlider;

    [MinMaxRange(-2f, 2f)]
    public MinMaxRange BrightnessRange;
    public float brightness = 0;

    [MinMaxRange(-2f, 2f)]
    public MinMaxRange WarmthRange;
    public float warmth = 0;

    [MinMaxRange(0f, 1f)]
    public MinMaxRange ShadowsRange;
    public float shadows = 0;

    /// <summary>
    /// Brightness is mapped into this range to set the room-light intensity in UpdateRoomCounters.
    /// </summary>
    [MinMaxRange(0.5f, .8f)]
    public MinMaxRange BrightnessRangeCounters;
    public float brightnessCounters;

    public Color colorCounters;
    /// <summary>
    /// Light colours chosen by warmth, from the lowest warmth at index 0 to the highest at the end.
    /// </summary>
    public Color[] warmthColorRangeCounters;

    private const int SLIDERMAX = 10;
    private const int SLIDERMIN = 0;
    private const int SLIDERRANGE = 10;

    /// <summary>
    /// Static, so every instance shares one help coordinator.
    /// </summary>
    public static HelpRequestCoordinator HelpRequestManager = new HelpRequestCoordinator();

    protected override void WillAppear(bool immediate){
        AttemptShowIntroDialog(null);
    }

    /// <summary>
    /// OnEnable runs before Start, while filterMode is still NONE and the slider is left alone;
    /// Start then selects brightness.
    /// </summary>
    private void Start() {
        ButtonBrightness();
    }

    /// <summary>
    /// Shows or hides help over this view's target rects and logs the toggle as an analytics event.
    /// </summary>
    public void HelpButtonToggle(bool value) {
        RectTransform[] targets = GetComponent<HelpPanelTargets>().HelpPanelRectTransformTargets;
        HelpRequestManager.ExecuteHelpRequest(value, targets, 0);
        AnalyticsEngine.CustomEvent("Filters Screen", new Dictionary<string, object> { { "action", "Help Clicked" }, { "detail", value ? "On" : "Off" } });
    }

    private void LoadFilterValuesFromProject()
    {
        var room = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView();

        brightness = room.GetBrightness();
        warmth = room.GetWarmth();
        shadows = room.GetShadows();
        brightnessCounters = room.GetBrightnessCounters();
        colorCounters = room.GetColorCounters();
    }

    private void SaveFilterValuesToProject()
    {
        var room = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView();

        room.SetBrightness(brightness);
        room.SetWarmth(warmth);
        room.SetShadows(shadows);
        room.SetBrightnessCounters(brightnessCounters);
        room.SetColorCounters(colorCounters);

        Singleton<ProjectEditor>.Instance.RoomPainter.SaveOutputTextureAfterFilterUpdate();
    }

	private void OnEnable()
	{
        // These are removed in OnDisable, so each enable adds exactly one handler.
        controlSlider.OnSliderDone += OnSliderDone;
        controlSlider.OnSliderPressed += OnSliderPressed;        

        colorGrading = TonemappingColorGrading.ColorGradingSettings.defaultSettings;
        colorGrading.enabled = true;


        // Values are reloaded from the project on every enable, so edits not saved with Done are
        // gone when the view reappears.
        LoadFilterValuesFromProject();
        SetupSliderFromMode();
        UpdateRoomCounters();

        RectTransform[] targets = GetComponent<HelpPanelTargets>().HelpPanelRectTransformTargets;
        HelpRequestManager.ExecuteBecomeActiveHelpRequest(targets, 0);

    }

    private void SetupSliderFromMode(){
        switch(filterMode) {
            case FilterMode.BRIGHTNESS:
                SetupSlider(BrightnessRange, brightness);
                break;
            case FilterMode.WARMTH:
                SetupSlider(WarmthRange, warmth);
                break;
            case FilterMode.SHADOWS:
                SetupSlider(ShadowsRange, shadows);
                break;
        }
    }

	private void OnDisable()
	{
        // Matches the subscriptions made in OnEnable and ends the help session started there.
        controlSlider.OnSliderDone -= OnSliderDone;
        controlSlider.OnSliderPressed -= OnSliderPressed;

        HelpRequestManager.ExecuteResignActiveHelpRequest();
    }

    /// <summary>
    /// Selecting a filter points the slider at its value and drops any camera preview.
    /// </summary>
    public void ButtonBrightness()
    {
        filterMode = FilterMode.BRIGHTNESS;
        SetupSliderFromMode();
        CancelRoomPreview();
        UpdateRoomCounters();
        AnalyticsEngine.CustomEvent("Filters Screen", new Dictionary<string, object> { { "action", "Brightness Clicked" } });
    }

    public void ButtonWarmth()
    {
        filterMode = FilterMode.WARMTH;
        SetupSliderFromMode();
        CancelRoomPreview();
        UpdateRoomCounters();
        AnalyticsEngine.CustomEvent("Filters Screen", new Dictionary<string, object> { { "action", "Warmth Clicked" } });
    }

    public void ButtonShadows()
    {
        filterMode = FilterMode.SHADOWS;
        SetupSliderFromMode();
        CancelRoomPreview();
        AnalyticsEngine.CustomEvent("Filters Screen", new Dictionary<string, object> { { "action", "Shadows Clicked" } });
    }

    public void ButtonReset()
    {
        FilterSettings defaults = Singleton<ProjectEditor>.Instance.DefaultFilterSettings;
        
		// With usesSingleSetting false, only the active filter's value is reset. Everything is
		// then reapplied to the slider, shadow mixing, lights and room.
		bool usesSingleSetting = false;

        if (usesSingleSetting)
        {
            brightness = defaults.DefaultBrightness;
            warmth = defaults.DefaultWarmth;
            shadows = defaults.DefaultShadows;
        }
        else
        {
            switch (filterMode)
            {
                case FilterMode.BRIGHTNESS:
                    brightness = defaults.DefaultBrightness;
                    break;
                case FilterMode.WARMTH:
                    warmth = defaults.DefaultWarmth;
                    break;
                case FilterMode.SHADOWS:
                    shadows = defaults.DefaultShadows;
                    break;
            }
        }

        SetupSliderFromMode();

        UpdateColors();
        SetupShadowMixing();
        UpdateRoomCounters();
        UpdateRoomPainter();
        CancelRoomPreview();

        AnalyticsEngine.CustomEvent("Filters Screen", new Dictionary<string, object> { { "action", "Reset" } });
    }

    /// <summary>
    /// Reloads the saved values and reapplies them, undoing every change made since the last save.
    /// </summary>
    public void ButtonFilterEditCancel()
    {
        LoadFilterValuesFromProject();
        SetupShadowMixing();
        UpdateColors();
        UpdateRoomCounters();
        UpdateRoomPainter();

        if(OnCancel != null)
        {
            OnCancel();
        }
    }

    public void ButtonFilterEditDone()
    {        
        // Writes to the project's default view, then RoomPainter saves its output texture.
        SaveFilterValuesToProject();

        if (OnDone != null)
        {
            OnDone();
        }
    }

    private void SetupSlider(MinMaxRange range, float value)
    {
        // Inverse of MapSliderValueToRange, rounded to a slider step; e.g. value 0 in a range of
        // -1 to 1 gives round(10 * 1 / 2) = 5.
        int rangedValue = Mathf.RoundToInt(SLIDERRANGE * (value - range.rangeStart) / (range.rangeEnd - range.rangeStart));
        controlSlider.value = rangedValue;
    }

    private float MapSliderValueToRange(int value, float rangeStart, float rangeEnd)
    {
        float range = rangeEnd - rangeStart;
        // Step 5 in a range of -1 to 1 gives 2 * 5 / 10 - 1 = 0, so each filter takes one of 11
        // values.
        float unrangedValue = ((range*value) / SLIDERRANGE) + rangeStart;
        return unrangedValue;
    }

    private void UpdateValuesFromSlider(int value)
    {
        // With filterMode NONE no value changes.
        switch (filterMode)
        {
            case FilterMode.BRIGHTNESS:
                brightness = MapSliderValueToRange(value, BrightnessRange.rangeStart, BrightnessRange.rangeEnd);
                break;
            case FilterMode.WARMTH:
                warmth = MapSliderValueToRange(value, WarmthRange.rangeStart, WarmthRange.rangeEnd);
                break;
            case FilterMode.SHADOWS:
                shadows = MapSliderValueToRange(value, ShadowsRange.rangeStart, ShadowsRange.rangeEnd);
                break;
        }
    }

    public void UpdateSlider(float value)
    {
        // The float is truncated to a whole slider step.
        UpdateValuesFromSlider((int)value);
        if (filterMode == FilterMode.BRIGHTNESS || filterMode == FilterMode.WARMTH)
        {
            UpdateColors();
            UpdateRoomPreview();
        }
    }

    private void SetupShadowMixing()
    {
        // Zero shadows skips the blurred source entirely; any other value uses the
        // downsample-blur-upsample strategy with that contribution.
        if (shadows == 0f)
        {
            Singleton<ProjectEditor>.Instance.RoomPainter.InputImage.RenderStrategy = BlurStrategy.DontUseSourceAtAll;
            Singleton<ProjectEditor>.Instance.RoomPainter.InputImage.ShadowMixingContribution = shadows;
        }
        else
        {
            Singleton<ProjectEditor>.Instance.RoomPainter.InputImage.RenderStrategy = BlurStrategy.DownsampleBlurUpsample;
            Singleton<ProjectEditor>.Instance.RoomPainter.InputImage.ShadowMixingContribution = shadows;
        }
    }

    /// <summary>
    /// Same handling as UpdateSlider: brightness and warmth preview while pressed, and shadows only
    /// update their stored value.
    /// </summary>
    void OnSliderPressed(float sliderValue)
    {        
        UpdateValuesFromSlider((int)sliderValue);
        if (filterMode == FilterMode.BRIGHTNESS || filterMode == FilterMode.WARMTH)
        {
            UpdateColors();
            UpdateRoomPreview();
        }
    }

    void OnSliderDone(float sliderValue)
    {
        UpdateValuesFromSlider((int)sliderValue);

        // Shadows need a full rerender, which is queued 0.1 seconds after the busy message is
        // shown and dismisses it when done.
        if (filterMode == FilterMode.SHADOWS)
        {
            Singleton<ApplicationModel>.Instance.ShowBusy("Repainting...", 0f);
            Loom.QueueOnMainThread(() => {                
                SetupShadowMixing();
                Singleton<ProjectEditor>.Instance.RoomPainter.RerenderRoom();
                Singleton<ApplicationModel>.Instance.DismissBusy();
            }, 0.1f);

        }
        else
        {
            // Brightness and warmth leave preview mode and are applied to the room painter and the
            // lights.
            CancelRoomPreview();
            UpdateColors();
            UpdateRoomPainter();
            UpdateRoomCounters();
        }
    }

    private void UpdateColors()
    {
        colorGrading.basics.value = brightness;
        colorGrading.basics.temperatureShift = warmth;
    }

    void UpdateRoomPainter()
    {
        Singleton<ProjectEditor>.Instance.RoomPainter.ApplyFilters(brightness, warmth, shadows);
        Singleton<ProjectEditor>.Instance.RoomPainter.RepaintRoomAfterFilterUpdate();
    }

    void UpdateRoomCounters()
    {
        // Example: brightness 0 in a range of -1 to 1 gives percent 0.5, and a counter range of
        // 0.5 to 0.8 then gives an intensity of 0.65.
        float percent = (brightness - BrightnessRange.rangeStart) / (BrightnessRange.rangeEnd - BrightnessRange.rangeStart);

        brightnessCounters = percent * (BrightnessRangeCounters.rangeEnd - BrightnessRangeCounters.rangeStart) + BrightnessRangeCounters.rangeStart;

        percent = (warmth - WarmthRange.rangeStart) / (WarmthRange.rangeEnd - WarmthRange.rangeStart);

        // Truncated and clamped into the colour array; e.g. percent 0.5 with 5 colours gives index
        // 2.
        int colorIndex = (int) (percent * (warmthColorRangeCounters.Length-1));
        colorIndex = Mathf.Clamp(colorIndex, 0, warmthColorRangeCounters.Length - 1);

        colorCounters = warmthColorRangeCounters[colorIndex];

        Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.SetupLight(brightnessCounters, colorCounters);   
    }

    public TonemappingColorGrading.ColorGradingSettings ColorGradingPreview
    {
        get
        {
            // Rebuilt from defaults on each read, with brightness and warmth scaled to 85 percent.
            colorGradingPreview = TonemappingColorGrading.ColorGradingSettings.defaultSettings;
            colorGradingPreview.enabled = true;
            colorGradingPreview.basics.value = brightness * .85f;
            colorGradingPreview.basics.temperatureShift = warmth * .85f;
            return colorGradingPreview;
        }
    }

    TonemappingColorGrading.ColorGradingSettings colorGradingPreview;

    public TonemappingColorGrading.ColorGradingSettings ColorGradingCancelled
    {
        get
        {
            // Disabled defaults, so assigning this turns the camera grading off.
            colorGradingCancelled = TonemappingColorGrading.ColorGradingSettings.defaultSettings;
            colorGradingCancelled.enabled = false;
            return colorGradingCancelled;
        }
    }
    TonemappingColorGrading.ColorGradingSettings colorGradingCancelled;

    void UpdateRoomPreview()
    {
        var roomPreview = Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.RoomObjectsCamera.GetComponent<TonemappingColorGrading>();
        
        roomPreview.colorGrading = ColorGradingPreview;

        FilterSettings defaults = Singleton<ProjectEditor>.Instance.DefaultFilterSettings;
        // While previewing, the lights are held at the default counter values.
        Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.SetupLight(defaults.DefaultBrightnessCounters, defaults.DefaultColorCounters);

    }

    void CancelRoomPreview()
    {
        var roomPreview = Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.RoomObjectsCamera.GetComponent<TonemappingColorGrading>();
        roomPreview.colorGrading = ColorGradingCancelled;
    }
}
