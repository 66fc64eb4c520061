/*
 * Dialog offering three yaw presets for resetting a room. Switching a toggle on calls Resetter
 * with that toggle's yaw. Show fills in the header and enables or disables cancelling, while Hide
 * only forwards to HideHandler, which does the actual hiding.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefaultRoomResetDialog : MonoBehaviour {

    public float RightYawReset = 20.0f;
    /// <summary>
    /// Not initialised here, so it is 0 unless set in the inspector.
    /// </summary>
    public float CenterYawReset;
    public float LeftYawReset = -20.0f;

    public Toggle CenterResetToggle;
    public Toggle LeftResetToggle;
    public Toggle RightResetToggle;

    public Text Header;
    public Button CancelButton;

    public delegate void RoomResetDelegate(float withYaw);
    RoomResetDelegate resetter;
    public RoomResetDelegate Resetter
    {
        get { return resetter; }
        set { resetter = value; }
    }

    public delegate void HideDelegate(bool cancel);
    HideDelegate hideHandler;
    public HideDelegate HideHandler
    {
        get { return hideHandler; }
        set { hideHandler = value; }
    }

    public void Show(string withHeader, bool allowCancel)
    {
        this.gameObject.SetActive(true);
        this.Header.text = withHeader;
        this.CancelButton.interactable = allowCancel;
    }

    public void Hide(bool cancel)
    {
        if (HideHandler != null)
        {
            HideHandler(cancel);
        }
    }

    /// <summary>
    /// Nothing happens without a Resetter, or when a toggle is switched off. For example, switching
    /// LeftResetToggle on calls Resetter(−20) with the default values.
    /// </summary>
    public void OnToggleChanged(Toggle which)
    {
        if (Resetter == null)
        {
            Debug.Log("No Resetter delegate - nothing to do here.");
            return;
        }

        if (!which.isOn) { return; }

        if (which == CenterResetToggle)
        {
            Resetter(CenterYawReset);
        }
        else if (which == LeftResetToggle)
        {
            Resetter(LeftYawReset);
        }
        else if (which == RightResetToggle)
        {
            Resetter(RightYawReset);
        }
        else
        {
            Debug.Log("Unknown Toggle");
        }
    }
}
