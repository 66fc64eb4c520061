/*
 * Displays a chosen filter tag. When FilterTagCleared runs, it passes the tag's key and filter
 * definition to OnFilterTagCleared so a listener can remove that filter; SetName fills the label
 * the same way as on the plain tag button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FilterTagHighlightedButton : MonoBehaviour {
	
	public string FilterKey;
	public Text Name;

	public Action<string, PageableDataFilterDefinition> OnFilterTagCleared;

	private PageableDataFilterDefinition pageableDataFilterDefinition;
	public PageableDataFilterDefinition PageableDataFilterDefinition {
		get {
			return pageableDataFilterDefinition;
		}
		set {
			pageableDataFilterDefinition = value;
		}
	}

	public void FilterTagCleared()
	{
		if (OnFilterTagCleared != null) {
			OnFilterTagCleared (FilterKey, this.PageableDataFilterDefinition);
		}
	}

    public void SetName(string text)
    {
        if (Name != null)
        {
			// A 40-character name keeps only its first 25 characters after title casing.
			Name.text = CultureInfoHelper.ToTitleCase (text);
            // Clamp to maximum characters
            if(Name.text.Length > 25)
            {
                Name.text = Name.text.Substring(0,25);
            }
        }
        else
        {
            Debug.LogError("No Name on this FilterHighlightedTagButton" + this.name);
        }
    }
}
