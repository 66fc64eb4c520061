/*
 * Writes each slider value it receives into a text label, using default float formatting.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderValueDisplay : MonoBehaviour
{
    public Text ValueDisplayText;

    public void SliderValueChanged(float sliderValue)
    {
        ValueDisplayText.text = sliderValue.ToString();
    }
}
