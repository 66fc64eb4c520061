/*
 * Toggle-backed choice button that recolors itself when its toggle changes and reports selection
 * to the owning UsageButtonsControl.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Toggle))]
public class UsageChoiceToggle : UsageChoiceControl
{
    public UsageButtonsControl UsageButtonsControl;
    protected Toggle myToggle;

	protected Toggle MyToggle
	{
		get
		{
			if (myToggle == null)
			{
				myToggle = GetComponent<Toggle>();
			}
			return myToggle;
		}
	}

	public void SetToggle()
	{
		MyToggle.isOn = true;
	}

	public bool IsOn()
	{
		return MyToggle.isOn;
	}

	public void UsageToggle(bool value)
    {
        SetLabelColor(value);

	    // Both states recolor, but only switching on notifies the parent, so deselection sends no
	    // event.
	    if (!value)
	        return;

        UsageButtonsControl.OnChoiceTapped(this);
    }
}
