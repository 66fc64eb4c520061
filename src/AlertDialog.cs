using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with one or two buttons. Each alert is its own instance: pressing a button calls its
/// action and closes the alert; a timed alert closes by itself.
/// </summary>
public class AlertDialog : MonoBehaviour
{
    public Text MessageText;
    public Button ButtonOne;
    public Text ButtonOneText;
    public Button ButtonTwo;
    public Text ButtonTwoText;

    private Action buttonOnePressed;
    private Action buttonTwoPressed;

    public void ShowAlert(string alertMessage, string buttonOneText, Action buttonOnePressed, string buttonTwoText, Action buttonTwoPressed)
    {
        MessageText.text = alertMessage;
        ButtonOneText.text = buttonOneText;
        this.buttonOnePressed = buttonOnePressed;

        ButtonTwo.gameObject.SetActive(buttonTwoText != null);
        ButtonTwoText.text = buttonTwoText;
        this.buttonTwoPressed = buttonTwoPressed;
    }

    public void ShowTimedAlert(float secondsToShow, string alertMessage, string buttonOneText, Action buttonOnePressed, string buttonTwoText, Action buttonTwoPressed)
    {
        ShowAlert(alertMessage, buttonOneText, buttonOnePressed, buttonTwoText, buttonTwoPressed);
        StartCoroutine(CloseAfter(secondsToShow));
    }

    // Called by the first button
    public void ButtonOnePressed()
    {
        Close(buttonOnePressed);
    }

    // Called by the second button
    public void ButtonTwoPressed()
    {
        Close(buttonTwoPressed);
    }

    private void Close(Action action)
    {
        Destroy(gameObject);
        if (action != null)
        {
            action();
        }
    }

    private IEnumerator CloseAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Destroy(gameObject);
    }
}
