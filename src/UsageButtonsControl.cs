/*
 * Row of toggle buttons that lets the user pick one usage choice, each choice being a set of
 * product categories. The choices offered are the configured OrderedChoices filtered by
 * ApplicationConfig through CategoriesAllowed, computed once and cached, which can also collapse
 * the layout when only one choice remains. ShowUsageButtons picks the selected choice, binds
 * choices to buttons in order and shows them. Toggles report taps back through OnChoiceTapped,
 * which updates SelectedData and raises the static OnUsagesChanged event only when the selection
 * actually changes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class UsageButtonsControl : MonoBehaviour 
{
	public GameObject LeftPanel;

	public Image BackButton;

	public RectTransform PanelMask; 

	public List<UsageChoiceData> OrderedChoices;
	
	public List<UsageChoiceToggle> ChoiceButtons;

    /// <summary>
    /// Static, so every listener across all instances hears any instance's selection change.
    /// </summary>
    public static UnityEvent OnUsagesChanged = new UnityEvent();

	protected UsageChoiceData selectedData;
	public UsageChoiceData SelectedData
	{
		get	{return selectedData;}
	}

	protected List<UsageChoiceData> allowedChoices;

    protected List<UsageChoiceData> AllowedChoices
    {
		get
		{
			// Built once; later calls return the cached list even if config changes.
			if (allowedChoices == null)
			{
				allowedChoices = new List<UsageChoiceData>();
				foreach(UsageChoiceData choice in OrderedChoices)
				{
					List<ProductCategory.Category> allowedCategories = new List<ProductCategory.Category>();
					// Each choice's Usages is overwritten with its allowed subset, so the
					// serialized data itself is narrowed; choices with no categories pass because
					// CategoriesAllowed returns true for an empty list.
					if (CategoriesAllowed(choice.Usages, ref allowedCategories))
					{
						choice.Usages = allowedCategories;
						allowedChoices.Add(choice);
					}
				}

				// Remove an empty choice when only one other choice is left
				if (allowedChoices.Count == 2)
				{
					if (allowedChoices[0].Usages.Count == 0)
						allowedChoices.RemoveAt(0);
					else if (allowedChoices[1].Usages.Count == 0)
						allowedChoices.RemoveAt(1);
				}
			
				// With a single choice there is nothing to pick, so the left panel is hidden and
				// the mask moved; for example an anchored x of 200 becomes 50.
				if (allowedChoices.Count == 1)
				{
					LeftPanel.SetActive(false);
					BackButton.color = Color.black;

					Vector2 maskPos = PanelMask.anchoredPosition;
					maskPos.x /= 4;
					PanelMask.anchoredPosition = maskPos;
				}

		    	// remove excess buttons
		    	if (allowedChoices.Count < ChoiceButtons.Count)
		    	{
		    		int buttonsToRemove = ChoiceButtons.Count - allowedChoices.Count;
					// Entries are only dropped from the list; the button objects themselves are
					// not destroyed or hidden here.
					ChoiceButtons.RemoveRange(allowedChoices.Count - 1, buttonsToRemove);
		    	}
			}


			return allowedChoices;
		}
	}

	public void ShowUsageButtons(List<ProductCategory.Category> startingUsages)
	{        
		AssignChoicesToButtons(startingUsages);

		foreach(UsageChoiceControl control in ChoiceButtons)
		{
			control.gameObject.SetActive(true);
		}
	}

	void AssignChoicesToButtons(List<ProductCategory.Category> startingUsages)
	{
		// Selection priority: an existing selection is kept; otherwise the choice whose usages
		// match startingUsages; otherwise, when no starting usages are given, the choice with no
		// categories; finally the first allowed choice.
		if (selectedData == null && startingUsages != null)
		{
			foreach (UsageChoiceData data in AllowedChoices)
			{
				if (data.EqualsUsages(startingUsages))
				{
					selectedData = data;
					break;
				}
			}
		}
		else if (selectedData == null && startingUsages == null)
		{
			// Default was not set, so search for empty one as fallback.
			foreach (UsageChoiceData data in AllowedChoices)
			{
				if (data.Usages.Count == 0)
				{
					selectedData = data;
					break;
				}
			}			
		}
		
		if (selectedData == null)
		{
			selectedData = AllowedChoices[0];
		}

		int buttonInc = 0;
		for(int index = 0; index < AllowedChoices.Count; index ++)
		{
			// Choices beyond the number of buttons are left unbound.
			if(buttonInc < ChoiceButtons.Count)
			{
				ChoiceButtons[buttonInc].ChoiceData = AllowedChoices[index];

				if(AllowedChoices[index].Equals(selectedData))
				{
					// Only the matching button is switched on; the others are not switched off
					// here.
					ChoiceButtons[buttonInc].SetToggle();
				}
			}

			buttonInc++;
		}
	}
	
	/// <summary>
	/// 0 to 1, where 0 is left of center, 1 is right of center
	/// </summary>
	/// <returns>The normalized position of current choice.</returns>
	
	public float GetNormalizedPositionOfCurrentChoice()
	{
		float x = 1;
		// Scans all buttons, so if several are on the last one wins; if none is on the result
		// stays 1.
		for(int c = 0; c < ChoiceButtons.Count; c++)
		{
			if (ChoiceButtons[c].IsOn())
			{
				int range = Mathf.Max(1, ChoiceButtons.Count -1);
				// Example with three buttons: index 0 gives 1, index 1 gives 1 - 1/2 = 0.5, index
				// 2 gives 0. Max(1, ...) keeps a single button from dividing by zero.
				x = 1 - ((float)c / (float)range);
			}
		}
		return x;
	}

	public void OnChoiceTapped(UsageChoiceToggle choice)
	{
		// Retapping the current choice raises no event.
		if (selectedData == null || !choice.ChoiceData.Equals(selectedData))
		{
			selectedData = choice.ChoiceData;
		
			OnUsagesChanged.Invoke();
		}
	}

	/// <summary>
	/// Returns true if all provided categories are allowed by application config
	/// in which case the passed in result set categoriesAllowed will contain all Categories
	/// that were allowed, namely that intersects with passed in categories and application config
	/// </summary>
	internal static bool CategoriesAllowed(List<ProductCategory.Category> categories, ref List<ProductCategory.Category> categoriesAllowed)
    {
		// An empty request counts as allowed and leaves categoriesAllowed untouched.
		if (categories.Count == 0)
		{
			return true;
		}

		bool atLeastOneAllowed = false;

		// Check what is allowed within config
		foreach (ProductCategory.Category category in categories)
		{
			// Each category is added when its ApplicationConfig switch permits it; categories
			// outside these seven cases are skipped. Results are appended to the caller's list, so
			// it should start empty.
			switch (category)
			{
				case ProductCategory.Category.Wallart:
					if (ApplicationConfig.AllowWallarts())
					{
						categoriesAllowed.Add(ProductCategory.Category.Wallart);
						atLeastOneAllowed = true;
					}
					break;

				case ProductCategory.Category.Wallpaper:
					if (ApplicationConfig.AllowWallpapers())
				    {
					   categoriesAllowed.Add(ProductCategory.Category.Wallpaper);
					   atLeastOneAllowed = true;
				    }
					break;

				 case ProductCategory.Category.Arearug:
					if (ApplicationConfig.AllowAreaRugs())
				    {
					   categoriesAllowed.Add(ProductCategory.Category.Arearug);
					   atLeastOneAllowed = true;
				    }
					break;

				 case ProductCategory.Category.Carpet:
					if (ApplicationConfig.AllowCarpets())
				    {
					   categoriesAllowed.Add(ProductCategory.Category.Carpet);
					   atLeastOneAllowed = true;
				    }
					break;

				 case ProductCategory.Category.Counter:
					if (ApplicationConfig.AllowCountertops())
				    {
					   categoriesAllowed.Add(ProductCategory.Category.Counter);
					   atLeastOneAllowed = true;
				    }
					break;

				 case ProductCategory.Category.Furniture:
					if (ApplicationConfig.AllowFurniture())
				    {
					   categoriesAllowed.Add(ProductCategory.Category.Furniture);
					   atLeastOneAllowed = true;
				    }
					break;

				 case ProductCategory.Category.Tile:
					if (ApplicationConfig.AllowTiles())
				    {
				    	categoriesAllowed.Add(ProductCategory.Category.Tile);
					  	atLeastOneAllowed = true;
				    }
					break;
			}
		}

		return atLeastOneAllowed;
	}
}
