/*
 * Shows a step-by-step help overlay built from panels and counts in PlayerPrefs how often it has
 * been opened. The first two openings start at the welcome panel and later ones at the second
 * panel; NextPanelButton advances and hides the overlay after the last panel.
 */
using UnityEngine;

public class CameraRollAssistance : MonoBehaviour
{
    private static string CAMERA_ROLL_NUMBEROFUSES_PREF = "CAMERA_ROLL_NUMBEROFUSES_PREF";

    public GameObject[] Panels;

    private int currentStep;

    public void DisplayHelp()
    {
        HideAllPanels();

        // The stored count is read before this opening is added, starting from 0 when the key is
        // absent, so the values 0 and 1 both show the welcome panel.
        int timesDisplayed = PlayerPrefs.GetInt(CAMERA_ROLL_NUMBEROFUSES_PREF);
        if(timesDisplayed <= 1){
            //This is the first time this panel is shown, display the welcome page.
            currentStep = 0;
            ShowCurrentPanel();
        }else{
            //Jump to the second step.
            currentStep = 1;
            ShowCurrentPanel();
        }

        timesDisplayed += 1;

        PlayerPrefs.SetInt(CAMERA_ROLL_NUMBEROFUSES_PREF, timesDisplayed);

        gameObject.SetActive(true);

    }

    public void HideHelp()
    {
        HideAllPanels();
        gameObject.SetActive(false);
    }

    private void ShowCurrentPanel()
    {
        Panels[currentStep].SetActive(true);
    }

    public void NextPanelButton()
    {
        Panels[currentStep].SetActive(false);

        currentStep++;

        // Resetting to 0 lets the next walk-through start from the first panel.
        if (currentStep >= Panels.Length)
        {
            //Ran out of panels, hide entire tutorial panel.
            currentStep = 0;
            gameObject.SetActive(false);
        }
        else
        {
            ShowCurrentPanel();
        }
    }

    private void HideAllPanels(){
        foreach (GameObject panel in Panels)
        {
            panel.SetActive(false);
        }
    }
}
