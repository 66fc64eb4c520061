/*
 * Shows one filter tag that can be toggled: a click flips IsSelected, whose setter recolours the
 * label and background, and then FilterSelected passes the key, the attached filter definition and
 * the new state to OnButtonPressed. SetName fills the label in title case and cuts it to 25
 * characters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FilterTagButton : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {

	/// <summary>
	/// Receives the filter key, the filter definition and whether the tag is now selected; if it is
	/// left null, clicks only change the colours.
	/// </summary>
	public Action<string, PageableDataFilterDefinition, bool> OnButtonPressed;
	public Color SelectedColor = UnityEngine.Color.grey;
	public Color DeselectedColor = UnityEngine.Color.white;
	public Color NameDeselectedColor = UnityEngine.Color.grey;
	
	public string FilterKey;
	public Text Name;
	public Image Image;
	
	private bool isSelected;
	public bool IsSelected 
    {
		get 
        {
			return isSelected;
		}
		set 
        {
			isSelected = value;

			// A selected tag draws its label in NameDeselectedColor over SelectedColor, and a
			// deselected tag uses a white label over DeselectedColor.
			if (isSelected) 
            {
				Name.color = NameDeselectedColor;
				Image.color = SelectedColor;
			} 
            else 
            {
				Name.color = UnityEngine.Color.white;
				Image.color = DeselectedColor;	
			}
		}
	}
	
	private PageableDataFilterDefinition pageableDataFilterDefinition;
	public PageableDataFilterDefinition PageableDataFilterDefinition {
		get {
			return pageableDataFilterDefinition;
		}
		set {
			pageableDataFilterDefinition = value;
		}
	}

	public void OnPointerClick(PointerEventData eventData) {
		
		if (IsSelected) 
        {
			IsSelected = false;	
        } 
        else 
        {
			IsSelected = true;		
		}
		// This runs after the flip, so listeners receive the new state.
		FilterSelected (IsSelected);
	}

	public void OnPointerDown(PointerEventData eventData) {
	}
	
	public void OnPointerUp(PointerEventData eventData) {
	}

	public void FilterSelected(bool isSelected)
	{
		if (OnButtonPressed != null) {
			OnButtonPressed (FilterKey, this.PageableDataFilterDefinition, isSelected);
		}
	}

    public void SetName(string text)
    {
        if (Name != null)
        {
			Name.text = CultureInfoHelper.ToTitleCase (text);
            // Clamp to maximum characters
            if(Name.text.Length > 25)
            {
                Name.text = Name.text.Substring(0,25);
            }
        }
        else
        {
            Debug.LogError("No Name on this FilterTagButton" + this.name);
        }
    }
}
