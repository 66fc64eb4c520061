/*
 * Runs a tray where SelectedChoice shows the current usage choice and ChoiceButtons, spread out by
 * a spacing tween, offer the other allowed choices. SelectedData defaults to the first allowed
 * choice and pushes each selection's usages to ProjectEditor.CurrentlyFocusedUsages. ShowTrayFor
 * and OnChoiceTapped change the selection, refill the buttons, then open or close the tray.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IO.Swagger.Model;

public class ExpandableTrayModeControl : MonoBehaviour {

	[System.Serializable]
	public class DefaultSetting {
		public string label;
		public ProjectView.ProjectViewMode mode;
	};

	public List<UsageChoiceData> OrderedChoices;
	protected List<UsageChoiceData> allowedChoices;
	/// <summary>
	/// Built on first access and then cached. A choice is kept when
	/// UsageButtonsControl.CategoriesAllowed accepts its usages, and its Usages list is replaced by
	/// the filtered list, so the shared UsageChoiceData objects are changed in place.
	/// </summary>
	public List<UsageChoiceData> AllowedChoices {
		get {
			if (allowedChoices == null) {
				allowedChoices = new List<UsageChoiceData>();
				foreach (UsageChoiceData choice in OrderedChoices) {
					List<ProductCategory.Category> newUsages = new List<ProductCategory.Category>();
					if (UsageButtonsControl.CategoriesAllowed(choice.Usages, ref newUsages)) {
						choice.Usages = newUsages;
						allowedChoices.Add(choice);
					}
				}
				if (allowedChoices.Count == 1) {
					gameObject.SetActive(false);
				}
				// The last button is reused in the case that there are more buttons than there is allowed choice available
				if (allowedChoices.Count <= ChoiceButtons.Count) {
					// Keeps allowedChoices.Count - 1 buttons, because the selected choice sits on
					// SelectedChoice; e.g. 4 buttons and 3 choices give a difference of 2, and
					// RemoveRange(2, 2) leaves 2 buttons.
					int buttonsCountDifference = ChoiceButtons.Count - allowedChoices.Count + 1;
					ChoiceButtons.RemoveRange(allowedChoices.Count - 1, buttonsCountDifference);
				}
			}
			return allowedChoices;
		}
	}
	public List<UsageChoiceControl> ChoiceButtons;
	public UsageChoiceControl SelectedChoice;
	public Image SelectedChoicePages;
	public List<DefaultSetting> DefaultsCategories;

	protected bool isOpen = false;

	protected UsageChoiceData selectedData = null;

	public ProjectView ModeController;
	public LayoutElement LayoutElement;
	public HorizontalLayoutGroup HorizontalLayoutGroup;

	private bool AnimatedTrayAtProjectOpen;

	private const float DefaultHorizontalLayoutGroupSpacing = 20;
	private const float DefaultHorizontalLayoutGroupPreferredWidth = 60;
	private const float DefaultHorizontalLayoutGroupSpan = 80;

	/// <summary>
	/// Returns the allowed choice whose Label equals the label configured for mode. Without a match
	/// it logs an error and falls back to the first non-null allowed choice, and returns null only
	/// when there is none.
	/// </summary>
	public UsageChoiceData GetDefaultChoice(ProjectView.ProjectViewMode mode) {
		foreach (var defaultSetting in DefaultsCategories) {
			if (defaultSetting.mode == mode) {
				string label = defaultSetting.label;                
				foreach (UsageChoiceData choice in AllowedChoices) {
					if (choice.Label.Equals(label)) {
						return choice;
					}
				}
			}       
		}

		foreach (UsageChoiceData choice in AllowedChoices) {
			if (choice != null) {
				Debug.LogError("UsageChoiceData defaulting to first found because no matching default usages identified");
				return choice;
			}
		}
		return null;
	}

	/// <summary>
	/// Reading with nothing selected picks AllowedChoices[0]; the setter also updates the editor's
	/// focused usages.
	/// </summary>
	protected UsageChoiceData SelectedData {
		get {
			if (selectedData == null) {
				selectedData = AllowedChoices[0];
				Singleton<ProjectEditor>.Instance.CurrentlyFocusedUsages = selectedData.Usages;
			}
			return selectedData;
		}
		set {
			selectedData = value;
			Singleton<ProjectEditor>.Instance.CurrentlyFocusedUsages = selectedData.Usages;
		}
	}

	public void ShowTrayFor(List<ProductCategory.Category> usages) {
		foreach (UsageChoiceData choice in AllowedChoices) {
			if (choice.Usages.Contains(usages[0])) {
				SelectedData = choice;
				break;
			}
		}
		AssignChoicesToButtons();
		// For a new project the tray opens once as a hint and closes again after 1.5 seconds;
		// otherwise it snaps to its current open state with no animation.
		if(Singleton<ProjectEditor>.Instance.Projects.CurrentProjectIsNew && !AnimatedTrayAtProjectOpen ) {            
			AnimatedTrayAtProjectOpen = true;
			AnimatedSetTrayVisibility(true);
			LeanTween.delayedCall(1.5f, () => { AnimatedSetTrayVisibility(false); });
		}else{
			SetTrayVisibility(isOpen);
		}
	}

	/// <summary>
	/// Tapping the selected button toggles the tray; tapping another one selects its data, refills
	/// the buttons, closes the tray and switches ModeController to that choice's mode and usages.
	/// </summary>
	public void OnChoiceTapped(UsageChoiceControl choice) {
		if (choice.Equals(SelectedChoice)) {
			if (isOpen) {
				AnimatedSetTrayVisibility(false);
			} else {
				AnimatedSetTrayVisibility(true);
			}
		} else {
			SelectedData = choice.ChoiceData;
			AssignChoicesToButtons();            
			AnimatedSetTrayVisibility(false);
			ModeController.SetModeWithUsages(SelectedData.RequiresMode, selectedData.Usages);
		}
	}

	private void UpdateHorizontalLayoutGroupCallback(float value) {
		HorizontalLayoutGroup.spacing = value;
		// Buttons fade as the tray opens: alpha = (1 - (spacing + 60) / 80) * 0.5, so a spacing of
		// -60 gives 0.5 and the open spacing of 20 gives 0.
		float alphaValue = 1f - (HorizontalLayoutGroup.spacing + DefaultHorizontalLayoutGroupPreferredWidth) / DefaultHorizontalLayoutGroupSpan;
		alphaValue *= 0.5f;
		SetChoiceIconsAlpha(alphaValue);
	}

	private void SetChoiceIconsAlpha(float alphaValue){
		SelectedChoice.SetAlphaBlockerValue(alphaValue);
		foreach (UsageChoiceControl choice in ChoiceButtons){
			choice.SetAlphaBlockerValue(alphaValue);
		}
	}

	/// <summary>
	/// Acts only on a real state change. isOpen flips in the tween's completion callback, so it
	/// still holds the old state during the 0.314 second tween.
	/// </summary>
	private void AnimatedSetTrayVisibility(bool visible) {        
		if (visible && !isOpen) {
			HorizontalLayoutGroup.spacing = -LayoutElement.preferredWidth;
			SelectedChoicePages.enabled = false;
			foreach (UsageChoiceControl choice in ChoiceButtons) {
				choice.gameObject.SetActive(visible);
			}
			LeanTween.value(gameObject, UpdateHorizontalLayoutGroupCallback, HorizontalLayoutGroup.spacing, DefaultHorizontalLayoutGroupSpacing, 0.314f).setEase(LeanTweenType.easeOutQuad).setOnComplete(()=>{ 
				isOpen = true;
			});
		} else if (!visible && isOpen) {
			// Closing pulls the spacing in by the preferred width; buttons are deactivated, page
			// dots shown and the fade cleared only once the tween completes.
			LeanTween.value(gameObject, UpdateHorizontalLayoutGroupCallback, DefaultHorizontalLayoutGroupSpacing, DefaultHorizontalLayoutGroupSpacing - LayoutElement.preferredWidth, 0.314f).setEase(LeanTweenType.easeInQuad).setOnComplete(()=>{
				foreach (UsageChoiceControl choice in ChoiceButtons) {
					choice.gameObject.SetActive(visible);
				}
				isOpen = false;
				SelectedChoicePages.enabled = true;
				SetChoiceIconsAlpha(0);
			});
		}
	}

	private void SetTrayVisibility(bool visible) {
		isOpen = visible;
		SelectedChoicePages.enabled = !isOpen && AllowedChoices.Count > 1;
		foreach (UsageChoiceControl choice in ChoiceButtons) {
			choice.gameObject.SetActive(isOpen);
		}
	}

	/// <summary>
	/// Puts SelectedData on SelectedChoice and the other allowed choices, in order, on
	/// ChoiceButtons; e.g. choices [A, B, C] with B selected give buttons A then C. Choices beyond
	/// the button count get no button.
	/// </summary>
	private void AssignChoicesToButtons() {
		SelectedChoice.ChoiceData = SelectedData;
		int button = 0;
		if (AllowedChoices.Count == 1) {
			SelectedChoicePages.enabled = false; // We don't want to show whole dots for only 1 choice
		}
		for (var i = 0; i < AllowedChoices.Count; i++) {
			if (AllowedChoices[i].Equals(SelectedChoice.ChoiceData)) {
				continue;
			}
			if (button < ChoiceButtons.Count) {
				ChoiceButtons[button].ChoiceData = AllowedChoices[i];
			}
			button++;
		}
	}

}
