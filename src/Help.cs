/*
 * Holds the global help-overlay state. Setting HelpShowing saves the value in the editor's help
 * settings, shows or hides the overlay panel and raises OnHelpShowingChanged with the current
 * page. Taps on the overlay close help on narrow screens and step through the annotation pages on
 * wide ones.
 */
using System;
using UnityEngine;
using Object = System.Object;

public class Help : Singleton<Help> {
    public delegate void HelpShowingChanged(bool value, GameObject helpOverlayPanel, int pageIndex = 0);
    
    public static event HelpShowingChanged OnHelpShowingChanged;
    
    public GameObject NewHelpOverlayPanel;
    public Transform MainUICanvas;
    private bool helpShowing;
    private int currentPageIndex;

    public bool HelpShowing
    {
        get { return helpShowing; }
        set
        {
            helpShowing = value;
            
            Singleton<ProjectEditor>.Instance.Settings.DefaultHelpSettings.IsHelpOn = helpShowing;

            if (NewHelpOverlayPanel)
            {
                NewHelpOverlayPanel.SetActive(helpShowing);
            }


            if (OnHelpShowingChanged != null)
            {
                OnHelpShowingChanged(value, NewHelpOverlayPanel, currentPageIndex);
            }
        }
    }

    public bool IsHelpShowing()
    {
        return helpShowing;
    }

    public bool ToggleHelpShowing()
    {
        // The page resets before the flip, so the event carries page 0.
        currentPageIndex = 0;
        HelpShowing = !helpShowing;
        return HelpShowing;
    }

    public void OverlayPanelTapped()
    {
        if (!HelpShowing)
            return;

        if (!UIUtils.IsWideScreen())
        {
            ToggleHelpShowing();
        }
        else
        {
            currentPageIndex++;
            // Inactive annotations are included in the search, but a page counts only if the
            // annotation's parent is active in the hierarchy.
            var helpAnnotations = MainUICanvas.GetComponentsInChildren<HelpAnnotation2>(true);
            bool found = false;
            foreach (HelpAnnotation2 helpAnnotation2 in helpAnnotations)
            {
                if (helpAnnotation2.PageIndex == currentPageIndex && helpAnnotation2.transform.parent.gameObject.activeInHierarchy)
                {
                    found = true;
                    break;
                }
            }

            if (found)
            {
                if (OnHelpShowingChanged != null)
                {
                    OnHelpShowingChanged(true, NewHelpOverlayPanel, currentPageIndex);
                }
            }
            else
            {
                // Past the last populated page, help closes: for example, from page 2 with no
                // visible page-3 annotation, the tap hides help and resets the page to 0.
                ToggleHelpShowing();
            }
        }
    }
}
