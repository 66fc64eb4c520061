/*
 * Hides ObjectToHide during any frame with a touch and shows it otherwise.
 */
using UnityEngine;

public class HideOnPointerDown : MonoBehaviour
{
    public GameObject ObjectToHide;

	void Update ()
    {
        bool bPointerDown = Input.touchCount > 0;
        ObjectToHide.SetActive(!bPointerDown);
	}

}
