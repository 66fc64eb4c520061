/*
 * Passes a new help target rectangle for the counters popup to every ResizableHelpDialog in
 * helpDialogs, logging an error for each empty slot.
 */
using UnityEngine;
using IO.Swagger.Client;
using IO.Swagger.Model;
using IO.Swagger.Api;
using IO.Swagger.Model.Extensions;

public class ForceHelpDialogToTrackCounterTray : MonoBehaviour
{
	public ResizableHelpDialog[] helpDialogs;

	void OnMaterialInfoPopupCountersChanged(RectTransform HelpTarget)
	{
		foreach (ResizableHelpDialog dialog in helpDialogs) 
		{
			if (dialog != null) {
				dialog.UpdateDynamicHelpTarget (HelpTarget);
			} 
			else 
			{
				Debug.LogError ("No ResizableHelpDialog found on " + this.name);
			}
		}
	}
}
