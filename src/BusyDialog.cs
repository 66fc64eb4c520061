using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The blocking "please wait" dialog. ApplicationModel counts the requests; this shows the message
/// and, when asked, offers a cancel button after some seconds.
/// </summary>
public class BusyDialog : MonoBehaviour
{
    private const string DefaultMessage = "Please wait..";

    public Text MessageText;
    public GameObject CancelButton;

    public Action OnBusyCancelled;

    // Counts the ShowBusy calls so that a cancel delay belongs to the latest one only
    private int showCount;

    public void ShowBusy(string message, float allowCancelAfterSeconds)
    {
        gameObject.SetActive(true);
        MessageText.text = string.IsNullOrEmpty(message) ? DefaultMessage : message;
        CancelButton.SetActive(false);

        showCount++;
        if (allowCancelAfterSeconds > 0)
        {
            StartCoroutine(AllowCancelAfter(allowCancelAfterSeconds, showCount));
        }
    }

    public void DismissBusy()
    {
        showCount++;
        CancelButton.SetActive(false);
        gameObject.SetActive(false);
    }

    // Called by the cancel button
    public void CancelPressed()
    {
        if (OnBusyCancelled != null)
        {
            OnBusyCancelled();
        }
    }

    private IEnumerator AllowCancelAfter(float seconds, int forShow)
    {
        yield return new WaitForSeconds(seconds);
        if (forShow == showCount)
        {
            CancelButton.SetActive(true);
        }
    }
}
