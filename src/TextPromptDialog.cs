/*
 * A single-use text prompt. ShowTextPrompt fills the title, button label, initial text and
 * placeholder and stores the callbacks. Accept passes the field text to its callback, cancel runs
 * its optional callback, and both then destroy the dialog. TextChanged keeps the accept button
 * disabled while the text is empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TextPromptDialog : MonoBehaviour
{
    public Text TitleText;
    public Button AcceptButton;
    public Text AcceptButtonText;
    public InputField TextInput;
    public VerticalLayoutGroup ControlsLayoutGroup;
    public ContentSizeFitter ControlsSizeFitter;
    public RectTransform ControlsRectTransform;

    // Use this for initialization
    void Start ()
    {
        // On wide screens the controls are stretched to fill their parent with a 40-unit top
        // padding. The size fitter is turned off so it does not resize them back.
        if (UIUtils.IsWideScreen ())
        {
            ControlsLayoutGroup.childForceExpandHeight = false;
            ControlsLayoutGroup.padding = new RectOffset(
                ControlsLayoutGroup.padding.left, 
                ControlsLayoutGroup.padding.right, 
                40, 
                ControlsLayoutGroup.padding.bottom);
            ControlsSizeFitter.enabled = false;
            ControlsRectTransform.anchorMin = new Vector2 (0, 0);
            ControlsRectTransform.anchorMax = new Vector2 (1, 1);
            ControlsRectTransform.pivot = new Vector2 (0.5f, 0.5f);
            ControlsRectTransform.offsetMax = new Vector2 (0, 0);
            ControlsRectTransform.offsetMin = new Vector2 (0, 0);
        }
    }
    private System.Action<string> acceptButtonPressed;
    private System.Action cancelButtonPressed;

	public void AcceptButtonPressed()
	{
        if (acceptButtonPressed != null) {
            // The callback runs before Destroy, so it can still read the input field.
            acceptButtonPressed (TextInput.text);
        }

        Destroy(gameObject);
    }

    public void CancelButtonPressed()
    {
        if (cancelButtonPressed != null) {
            cancelButtonPressed ();
        }
        Destroy(gameObject);
    }

    public void ShowTextPrompt (string title, string acceptButtonText, Action<string> acceptButtonPressed, string initialText = "", string promptText = "", Action cancelButtonPressed = null)
    {
        this.TitleText.text = title;
        this.acceptButtonPressed = acceptButtonPressed;
        this.cancelButtonPressed = cancelButtonPressed;
        this.AcceptButtonText.text = acceptButtonText;
        // The placeholder is assumed to be a Text component, because the next line casts it.
        this.TextInput.text = initialText;
        ((Text)this.TextInput.placeholder).text = promptText;
    }

    public void TextChanged(String newText)
    {
        // Null or empty text disables accept, and any character enables it.
        this.AcceptButton.interactable = ! String.IsNullOrEmpty (newText);
    }
}
