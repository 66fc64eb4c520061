/*
 * Dropdown header button that shows a title-cased filter name and swaps its right and down arrows
 * for its state. Pressing it passes the unformatted name and the button itself to OnButtonPressed.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class FilterDropdownButton : MonoBehaviour
{
	public Action<string, FilterDropdownButton> OnButtonPressed;

	public Text Name;

	public GameObject RightArrow;
	public GameObject DownArrow;

	public Color SelectedColor = Color.gray;
	public Color DeselectedColor = Color.black;

	private string filterKey;

	public void SetName(string text)
	{
		// The raw text is kept as the key; only the label is title-cased.
		filterKey = text;
		if (Name != null){
			Name.text = CultureInfoHelper.ToTitleCase(text);
		}else{
			Debug.LogError("No Name on this FilterDropdownButton" + name);
		}
	}

    public void DropdownSelected()
	{
		if (OnButtonPressed != null)
		{
			OnButtonPressed(filterKey, this);
		}
	}

	public void ShowSelected()
	{
		Name.color = DeselectedColor;
		RightArrow.SetActive(false);
		DownArrow.SetActive(true);
	}

	public void ShowUnselected()
	{
		Name.color = SelectedColor;
		RightArrow.SetActive(true);
		DownArrow.SetActive(false);
	}
}
