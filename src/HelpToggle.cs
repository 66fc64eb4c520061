using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HelpToggle : Toggle
{
	#region Win Notifier
	
	public delegate void HelpToggleNotification(bool value);
	public static event HelpToggleNotification OnHelpToggleNotification;

    #endregion
	#region Display Graphics

	/// <summary>
	/// UI Image of help button as set in Unity.  
	/// Used to hide when help is displayed
	/// </summary>
	private Image helpButtonImage;

	/// <summary>
	/// UI Image of help button as accessor.  
	/// </summary>
	protected Image HelpButtonImage
	{
		get
		{
			if (helpButtonImage == null)
			{
				helpButtonImage = GetComponent<Image>();
			}

			return helpButtonImage;
		}
	}

	#endregion

	protected override void OnEnable() {
        base.OnEnable();
		// Skips the sync outside play mode and before ProjectEditor.Instance exists.
		if (Application.isPlaying && ProjectEditor.Instance != null) {
			UpdateToggleButton (onEnable:true);
		}

		// Removed again in OnDisable, so only an enabled toggle follows help state.
		Help.OnHelpShowingChanged += OnHelpShowingChanged;
	}

	/// <summary>
    /// Stop listening for help showing changes when disabled
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
	    
		Help.OnHelpShowingChanged -= OnHelpShowingChanged;
    }

	/// <summary>
	/// Called when help is shown
	/// </summary>
	private void OnHelpShowingChanged(bool value, GameObject helpOverlayPanel, int pageIndex = 0)
	{
		// Setting isOn also raises onValueChanged.
		isOn = value;
		HelpButtonImage.enabled = !value;
	}

	/// <summary>
	/// Updates the toggle button to set the button on or off when help is shown or closed.
	/// Called from OnpointerClick which is too late to capture the change.
	/// OnValueChanged doesn't work on Toggle.
	/// </summary>
	void UpdateToggleButton(bool onEnable = false) {

		// Need to knock out event listeners to speed this toggle up.
		// It's not required here, we can't call any methods.
		if (onEnable == false)
		{
			onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
		}

		// Mirrors the current help state; the button image is hidden whenever help is showing.
		if (Help.Instance.IsHelpShowing()) 
		{
			isOn = true;
			HelpButtonImage.enabled = false;
		} 
		else 
		{
			isOn = false;
			HelpButtonImage.enabled = true;
		}

		if (onEnable == false)
		{
			onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
		}
	}

	/// <summary>
	/// Hide or show help overlay canvas as toggle is changed
	/// The hep overlay panel is a post - created child of Help Canvas Panel.  
	/// This must be so because there's no guarantee our project 
	/// will always be initialised as a prefab.
	/// </summary>
	public override void OnPointerClick(PointerEventData eventData)
	{
		// The base click flips isOn first, so the branches below read the new value.
		base.OnPointerClick(eventData);
		if (isOn) 
		{
			Help.Instance.HelpShowing = true;
			HelpButtonImage.enabled = false;
		} 
		else 
		{
			Help.Instance.HelpShowing = false;
			HelpButtonImage.enabled = true;
		}

		// Listeners are told only after Help.Instance and the image have been updated.
		if (OnHelpToggleNotification != null) 
			OnHelpToggleNotification(isOn);
	}
}
