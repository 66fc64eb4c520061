using UnityEngine;
using Newtonsoft.Json;
using IO.Swagger.Model;
using UnityEngine.UI;

public class MyWorkshopView : StayInPlaceViewController {

	/// <summary>
	/// Static, so every instance of this view shares one coordinator, separate from the
	/// coordinators of the other view classes.
	/// </summary>
	public static HelpRequestCoordinator HelpRequestManager = new HelpRequestCoordinator();

	// Help Button toggle event purpose:
	// This function will notify the Help Request Coordinator to prepare all the help screens that are set to listen for this view's button press
	// on the target view.

	public void HelpButtonToggle(bool value) {

		// these rect transforms MUST be set in the order which the help screens are linked to appear in the help request handler in this order.

		RectTransform[] displayRectTransforms = GetComponent<HelpPanelTargets>().HelpPanelRectTransformTargets;

		// The 0 is passed the same way in WillBecomeActiveView, so the toggle and the setup
		// address the same help screens.
		HelpRequestManager.ExecuteHelpRequest(value, displayRectTransforms, 0 );

		AnalyticsEngine.ControlTouchedEvent("My Workshop Help Button");
	}

	// setup help screens

	public override void WillBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection) {
		base.WillBecomeActiveView(transitionDirection);

		// these rect transforms MUST be set in the order which the help screens are linked to appear in the help request handler in this order.

		RectTransform[] displayRectTransforms = GetComponent<HelpPanelTargets>().HelpPanelRectTransformTargets;

		HelpRequestManager.ExecuteBecomeActiveHelpRequest(displayRectTransforms, 0);
	}

	// notify help request handler to clear screens when leaving the page

	public override void WillResignActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection) {
		base.WillResignActiveView(transitionDirection);
		// Runs after the base resign, so the help screens are cleared however the view is left.
		HelpRequestManager.ExecuteResignActiveHelpRequest();
	}
}
