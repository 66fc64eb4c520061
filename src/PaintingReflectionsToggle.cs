/*
 * Binds this toggle to the shared ReflectionSetting, reading it into isOn on Awake and writing
 * changes back through ToggleReflectionSetting.
 */
using UnityEngine;
using UnityEngine.UI;

public class PaintingReflectionsToggle : Toggle
{
    protected override void Awake()
    {
        base.Awake();

        isOn = ProjectEditor.Instance.Settings.ReflectionSetting;
    }

    public void ToggleReflectionSetting(bool value)
    {
        ProjectEditor.Instance.Settings.ReflectionSetting = value;
    }
}
