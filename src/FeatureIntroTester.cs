/*
 * Test harness for a FeatureIntroducerController. On Awake it subscribes a logging handler to the
 * hidden event and activates the controller's object only when showing is both requested and
 * allowed. TestIntro asks the controller to show again.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeatureIntroTester : MonoBehaviour
{
    public FeatureIntroducerController FeatureController;
    public bool StartShowingIfPossible = true;

    // Use this for initialization
    void Awake()
    {
        FeatureController.OnFeatureHidden = HandleFeatureHidden;
        if (StartShowingIfPossible && FeatureController.CanShow)
        {
            FeatureController.gameObject.SetActive(true);
        }
        else
        {
            FeatureController.gameObject.SetActive(false);
        }
    }

    void HandleFeatureHidden(FeatureIntroducerController source)
    {
        Debug.Log("Got hidden message from: " + source.DataKey);
    }

    public void TestIntro()
    {
        // Logs only when Show reports success.
        if (FeatureController.Show(false))
        {
            Debug.Log("Showing Feature Intro");
        }
    }
}
