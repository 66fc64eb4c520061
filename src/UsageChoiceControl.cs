/*
 * Base view for one usage choice button: assigning ChoiceData pushes its icon and label into the
 * UI. Subclasses call SetLabelColor to tint the label and icon for selected or deselected, and
 * SetAlphaBlockerValue fades an overlay image.
 */
using UnityEngine;
using UnityEngine.UI;

public class UsageChoiceControl : MonoBehaviour 
{
	public RawImage IconImage;
	public RawImage SelectedIconImage;
	public Image AlphaBlockerImage;
	public Text Label;

    protected UsageChoiceData choiceData;

    public Color TextSelectedColor = Color.white;
    public Color TextDeselectedColor = Color.grey;

	public UsageChoiceData ChoiceData
    {
        get
        {
            return choiceData;
        }
		set
		{
			choiceData = value;
			IconImage.texture = choiceData.Icon;
			Label.text = choiceData.Label;

			// The selected-state icon is optional and only filled when wired in.
			if (SelectedIconImage != null)
				SelectedIconImage.texture = choiceData.Icon;
		}
    }

    public bool Equals(UsageChoiceControl obj)
    {
        return obj.ChoiceData.Equals(ChoiceData);
    }
    
    protected void SetLabelColor(bool toggleValue)
    {
	    if(toggleValue)
	    {
            Label.color = TextSelectedColor;

	        if(IconImage != null)
	        	IconImage.color = TextSelectedColor;
	    }
	    else
	    {
            Label.color = TextDeselectedColor;

	        if(IconImage != null)
	        	IconImage.color = TextDeselectedColor;
	    }
    }

    public void SetAlphaBlockerValue(float alpha)
    {
    	// Keeps the blocker's RGB and replaces only its alpha.
    	Color colourToSet = AlphaBlockerImage.color;
    		colourToSet.a = alpha;

    	AlphaBlockerImage.color = colourToSet;
    }
}
