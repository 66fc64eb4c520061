/*
 * Steps through an ordered list of help steps, each a message object and an optional affirmation
 * object, showing one step's message or affirmation at a time. currentStep indexes HelpSteps;
 * Reset, ShowStep, ShowNextStep and ShowPreviousStep move it. StepCompleted, AffirmationCompleted
 * and PreviousStep act only when the caller's step number equals currentStep. Moving past the last
 * step deactivates the whole panel, and the static OnNewHelpStep event fires only while help is
 * switched on.
 */
using System;
using IO.Swagger.Model;
using UnityEngine;

public class SequenceHelpPanel : MonoBehaviour
{
	public HelpStep[] HelpSteps;
	
	[Serializable]
	public class HelpStep
	{
		public GameObject Message;
		public GameObject Affirmation;
	}

	public delegate void NewHelpStep(int stepNumber);
	public static event NewHelpStep OnNewHelpStep;
	
	private int currentStep;

	public void UpdateAllHelpPanels(RectTransform[] HelpRectTransformTargets)
	{
		// Pairs HelpSteps[i] with target i, stops at the shorter of the two arrays and skips null
		// targets.
		int index = 0;
		foreach(HelpStep step in HelpSteps)
		{
			if (HelpRectTransformTargets.Length <= index)
				break;

		    if (step.Message != null)
		    {
			ResizableHelpDialog message = step.Message.GetComponent<ResizableHelpDialog>();
			if (message != null)
			{
			    if (HelpRectTransformTargets[index] != null)
			    {
				message.UpdateHelpTarget(HelpRectTransformTargets[index]);
			    }
			}
			else
			{
			    Debug.LogError("No ResizableHelpDialog found in " + step.Message.name);
			}
		    }
		    if (step.Affirmation != null)
		    {
			ResizableHelpDialog affirmation = step.Affirmation.GetComponent<ResizableHelpDialog>();
			if (affirmation != null)
			{
			    if (HelpRectTransformTargets[index] != null)
			    {
				affirmation.UpdateHelpTarget(HelpRectTransformTargets[index]);
			    }
			}
			else
			{
			    Debug.LogError("No ResizableHelpDialog found in " + step.Affirmation.name);
			}
		    }
		    index++;
		}
	}
	
	public void Reset(int targetStep = 0)
	{
	    // -1 to nullify
	    if (targetStep == -1)
	    {
		HideAllSteps();
	    }
	    else
	    {
		// Clamps into range after the -1 check: with five steps, 9 becomes 4 and -3 becomes 0.
		targetStep = targetStep < 0 ? 0 : targetStep > HelpSteps.Length-1 ? HelpSteps.Length-1 : targetStep;

		currentStep = targetStep;
		ShowCurrentStep();
	    }
	}

	public void ShowCurrentStep()
	{
		HideAllSteps();
		HelpSteps[currentStep].Message.SetActive(true);

		// Listeners hear about a new step only when help is on; the message is shown either way.
		if (Singleton<ProjectEditor>.Instance.Settings.DefaultHelpSettings.IsHelpOn)
		{
			if (OnNewHelpStep!=null)
			{
				OnNewHelpStep(currentStep);
			}
		}
	}
	/// <summary>
	/// Only shows this step if we're on the current step and there is an Affirmation
	/// </summary>
	public void ShowCurrentStepAffirmation(int stepNumber)
	{
		if (!Singleton<ProjectEditor>.Instance.Settings.DefaultHelpSettings.IsHelpOn) return;
		
		// Ignores affirmations for steps other than the current one.
		if (stepNumber != currentStep) return;
		
		HideAllSteps();
		if (HelpSteps[currentStep].Affirmation != null)
		{
			HelpSteps[currentStep].Affirmation.SetActive(true);
		}
	}

	public void StepCompleted(int stepNumber)
	{
	    // pass -1 to hideAllSteps

	    if (stepNumber == -1)
	    {
		HideAllSteps();
	    }
	    else if (stepNumber == currentStep)
	    {
		ShowNextStep();
	    }
	}
	public void PreviousStep(int stepNumber)
	{
		if (stepNumber != currentStep) return;
		
		ShowPreviousStep();
	}

	public void AffirmationCompleted(int stepNumber)
	{
		if (stepNumber != currentStep) return;
		ShowNextStep();
	}

	public void ShowNextStep()
	{
		HideAllSteps();
		
		// Going past the last step hides the whole panel and leaves currentStep equal to the step
		// count.
		currentStep++;
		if (currentStep < HelpSteps.Length)
		{
			ShowCurrentStep();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void ShowStep(int step)
	{
		HideAllSteps();

		currentStep = step;
		// A step at or past the end leaves everything hidden without deactivating the panel.
		if (currentStep < HelpSteps.Length)
		{
			ShowCurrentStep();
		}
	}

	public void ShowPreviousStep()
	{
		HideAllSteps();
		currentStep--;
		// Clamped, so going back from step 0 shows step 0 again.
		currentStep = Mathf.Clamp(currentStep, 0, HelpSteps.Length-1);
		ShowCurrentStep();

	}

	
	private void HideAllSteps()
	{
		foreach(HelpStep helpStep in HelpSteps)
		{
			if (helpStep.Message != null)
			{
				helpStep.Message.SetActive(false);
			}
			if (helpStep.Affirmation != null)
			{
				helpStep.Affirmation.SetActive(false);
			}
			
		}
	}
}
