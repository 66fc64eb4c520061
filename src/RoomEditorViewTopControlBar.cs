/*
 * Shows the Next and Back buttons only during initial room editing. The Cancel, Save, mode toggle
 * and quad buttons are shown only outside it.
 */
using UnityEngine;

public class RoomEditorViewTopControlBar : MonoBehaviour 
{
	public GameObject CancelButton;
	public GameObject SaveButton;
	public GameObject NextButton;

	public GameObject BackButton;

	public GameObject ModeToggle;

	public GameObject OpenQuadButton;

	public void Setup (bool initialEdit) 
	{
		CancelButton.SetActive (!initialEdit);
		SaveButton.SetActive (!initialEdit);
		ModeToggle.SetActive (!initialEdit);
		OpenQuadButton.SetActive (!initialEdit);

		NextButton.SetActive (initialEdit);
		BackButton.SetActive (initialEdit);
	}
}
