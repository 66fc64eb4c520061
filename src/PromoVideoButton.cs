/*
 * Sets a promo video button's label, and ignores the call when no Text is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromoVideoButton : MonoBehaviour
{
    public Text Name;

    public void SetName(string text)
    {
        if (Name != null)
        {
            Name.text = text;
        }
    }
}
