using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Put on the UI that must go while the room alone is shown (a screenshot of the edited project,
/// the save dialog over it): Hide deactivates every such object that is showing, Show brings them back.
/// </summary>
public class HideEverything : MonoBehaviour
{
    public enum HideReason
    {
        VIEW_EDITED_PROJECT
    }

    private static readonly List<HideEverything> all = new List<HideEverything>();
    private static readonly List<GameObject> hidden = new List<GameObject>();

    public static void Hide(HideReason reason)
    {
        foreach (HideEverything item in all)
        {
            if (item.gameObject.activeSelf)
            {
                item.gameObject.SetActive(false);
                hidden.Add(item.gameObject);
            }
        }
    }

    public static void Show()
    {
        foreach (GameObject item in hidden)
        {
            if (item != null)
            {
                item.SetActive(true);
            }
        }
        hidden.Clear();
    }

    void Awake()
    {
        all.Add(this);
    }

    void OnDestroy()
    {
        all.Remove(this);
    }
}
