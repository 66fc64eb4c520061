/*
 * Builds and runs the project browser: a row of project buttons under ProjectButtons, filled from
 * the project store each time the view is about to appear, plus one shared submenu for renaming
 * and deleting. WillBecomeActiveView hides the row and clears the old buttons through
 * LoadProjects. It then starts a coroutine that creates buttons for the shown projects and shows
 * the row again when it finishes. DidBecomeActiveView subscribes to submenu, cache and drag events
 * and DidResignActiveView removes the same subscriptions, so those handlers run only while the
 * view is active. Selecting a default project clones it and opens the clone; selecting one of the
 * user's own projects opens it directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using IO.Swagger.Model;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;


public class ProjectsView : StayInPlaceViewController
{	
	/// <summary>
	/// Static, so help state held by the coordinator is shared by every ProjectsView instance.
	/// </summary>
	public static HelpRequestCoordinator HelpRequestManager = new HelpRequestCoordinator();
	public GameObject ProjectButtons;
	public HorizontalScrollSnap HorizontalScrollSnap;
	public GameObject ProjectSelectButtonPrefab;
	public FeatureIntroducerController AppIntro;
	public ViewComponent viewPanel ;
	public GameObject       DefaultProjectViewPrefab;
	public GameObject       MyProjectsViewPrefab;
	public GameObject       DefaultProjectSummaryViewPrefab;
	public ProjectSelectButtonSubmenu GlobalProjectSelectButtonSubmenu ;
	public Transform GlobalProjectSelectButtonSubmenuParent ;
	/// <summary>
	/// When true, only non-default projects get buttons and the empty-state panel can appear; when
	/// false, only default projects get buttons, with their controls hidden.
	/// </summary>
	public bool ShowMyProjectsOnly ;
	public GameObject NoProjectsPanel ;
    public Text BuildStringText;

	public void HelpButtonToggle(bool value)
	{
		// Needs a HelpPanelTargets component on this same GameObject; the targets are passed with
		// start index 0 to the shared coordinator.
		var helpRectTransforms = GetComponent<HelpPanelTargets>().HelpPanelRectTransformTargets;
		HelpRequestManager.ExecuteHelpRequest(value, helpRectTransforms, 0);
		AnalyticsEngine.ControlTouchedEvent ("Projects Browser Help Button");
	}

	private List<ProjectSelectButton> projectSelectButtons;
	/// <summary>
	/// Created lazily so Unload, the lookups and the counters work before any button has been
	/// added.
	/// </summary>
	private List<ProjectSelectButton> ProjectSelectButtons
	{
		get
		{
			if (projectSelectButtons == null)
			{
				projectSelectButtons = new List<ProjectSelectButton>();
			}
			return projectSelectButtons;
		}
	}
		
	private void ShowViewModeIntro()
	{
		// With no AppIntro assigned the method returns at once, so the internet check below is
		// skipped as well.
		if (!AppIntro) return;
		
		if (AppIntro.CanShow)
		{
			// The internet check is deferred until the intro is hidden; HandleFeatureIntroHidden
			// runs it then.
			AppIntro.OnFeatureHidden = HandleFeatureIntroHidden;
			AppIntro.Show(false);
		}
		else
		{
			AppIntro.gameObject.SetActive(false);
			CheckInternetAndShowScreenDialog();
		}
	}
	
	private void HandleFeatureIntroHidden(FeatureIntroducerController source)
	{
		Debug.Log("Source " + source.DataKey + " Hidden - detaching delegate and checking intro");
		// Detaching here means a later hide of the same intro does not run the internet check
		// again.
		AppIntro.OnFeatureHidden = null;
		
		CheckInternetAndShowScreenDialog ();
	}
	
	private void CheckInternetAndShowScreenDialog ()
	{
		Singleton<InternetChecker>.Instance.CheckInternet(() => {
			// The check can finish after this view was destroyed or hidden; the Unity null
			// comparison and activeSelf test stop the dialog from opening on a dead or inactive
			// view.
			if (this != null
			    && gameObject.activeSelf
			    && viewPanel.IntroDialogPrefab != null)
			{
				viewPanel.AttemptShowIntroDialog(null);
			}
		},
		() => {
	    	// The offline alert appears only when the data library reports itself available.
	    	if (Singleton<GenieDataLibrary>.Instance.IsAvailable())
			{
			    Singleton<ApplicationModel>.Instance.ShowAlert("Sorry - we can't reach the internet. Some content may not be available", "Ok");
			}
		});
	}

	public override void WillResignActiveView (ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
	{
		base.WillResignActiveView(transitionDirection);
		HelpRequestManager.ExecuteResignActiveHelpRequest();
	}

	public override void DidBecomeActiveView (ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
	{
		base.DidBecomeActiveView(transitionDirection);
		if (GlobalProjectSelectButtonSubmenu != null)
		{
			// These subscriptions are matched one for one by the removals in DidResignActiveView;
			// without both halves, handlers would stack and fire twice after the view reappears.
			GlobalProjectSelectButtonSubmenu.OnProjectDelete+=DeleteProject;
			GlobalProjectSelectButtonSubmenu.OnProjectRename+=RenameProject;
		}
				
		ProjectCache.OnDefaultsLoaded += HandleDefaultsLoaded;
		ProjectScrollRect.OnStartDrag += MouseDownEvent;
		ShowViewModeIntro();
		Singleton<Profiler>.Instance.PrintProfile();
	}

	public override void DidResignActiveView (ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
	{
		if (GlobalProjectSelectButtonSubmenu != null)
		{
			GlobalProjectSelectButtonSubmenu.OnProjectDelete-=DeleteProject;
			GlobalProjectSelectButtonSubmenu.OnProjectRename-=RenameProject;
		}
		
		ProjectCache.OnDefaultsLoaded -= HandleDefaultsLoaded;
		ProjectScrollRect.OnStartDrag -= MouseDownEvent;
		
		// The base call comes last, after every handler has been detached.
		base.DidResignActiveView(transitionDirection);
	}

	public override void WillBecomeActiveView (ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
	{
		// Kept hidden until the retrieval callback in ShowProjects sets it active again, so a
		// half-built row is not seen.
		ProjectButtons.SetActive(false);
		
		// Paired with LogMethodEnd at the end of this method.
		Singleton<Profiler>.Instance.LogMethodStart(string.Empty);
		
		
		base.WillBecomeActiveView(transitionDirection);

        if (Singleton<ServiceConfiguration>.Instance.ShowBuildInfo)
        {
            BuildStringText.text = Singleton<ServiceConfiguration>.Instance.BuildVersionDisplayString;
            BuildStringText.gameObject.SetActive(true);
        }
        else
        {
            BuildStringText.gameObject.SetActive(false);
        }

		// Reset on every appearance; ShowProjects turns it back on only when my-projects mode
		// finds no own projects.
		if (NoProjectsPanel != null) NoProjectsPanel.SetActive(false);

		// Runs before the help request so the new buttons exist when help targets are applied.
		LoadProjects ();                              
		HelpRequestManager.ExecuteBecomeActiveHelpRequest(GetComponent<HelpPanelTargets>().HelpPanelRectTransformTargets, 0);

		viewPanel.gameObject.SetActive(true);

		if (GlobalProjectSelectButtonSubmenu != null)
		{
			GlobalProjectSelectButtonSubmenu.gameObject.SetActive(false);
		}

		Singleton<Profiler>.Instance.LogMethodEnd(string.Empty);
				
	}

	/// <summary>
	/// Lets each button release its content, destroys it and empties the list; unlike
	/// ClearProjectList it leaves the stored projects untouched.
	/// </summary>
	public void Unload() 
	{
		foreach(ProjectSelectButton projectSelectButton in ProjectSelectButtons)
		{
			projectSelectButton.Unload();
			Destroy(projectSelectButton.gameObject);
		}
		ProjectSelectButtons.Clear();
	}
	

	private void LoadProjects()
	{
		// Clears the existing buttons before retrieval starts, so the callback builds the row from
		// an empty list.
		Unload();
		ShowProjects();
	}

	private void ShowProjects()
	{
		// RetrieveProjects is run as a coroutine; the lambda receives the project list once
		// retrieval completes.
		StartCoroutine(Singleton<ProjectEditor>.Instance.Projects.RetrieveProjects((projects) =>
		                                                                           {
			
			// Counts buttons already present for non-default projects; new own projects are added
			// to it below.
			int myProjectCount = GetNumMyProjects ();
			
			// Copy of the current buttons: each matched button is removed from it, and whatever is
			// left at the end belongs to projects no longer returned and is destroyed.
			List<ProjectSelectButton> child = new List<ProjectSelectButton> (ProjectSelectButtons);
			List<Project> shownProjects = new List<Project> ();

			// Update if already exists
			foreach (Project p in projects)
			{
                ProjectSelectButton foundButton;
                foundButton = ButtonForId(p.Id);
                if (foundButton != null)
                {
                    child.Remove(foundButton);
                    shownProjects.Add(p);

                    // Enable interactions in case of builds
                    if (foundButton.SelectButton != null)
                    {
                        foundButton.SelectButton.interactable = true;
                    }
								
                    foundButton.RefreshDisplay(1f);
                }
                else
                {
                    // New buttons follow the mode filter: in my-projects mode defaults are
                    // skipped, otherwise own projects are skipped.
                    var IsDefault = Singleton<ProjectEditor>.Instance.Projects.IsDefault(p.Id);
									
                    if (ShowMyProjectsOnly && !IsDefault)
                    {
                        AddProjectButton(p);
                        shownProjects.Add(p);
                        myProjectCount++;
                    }
                    else if (!ShowMyProjectsOnly && IsDefault)
                    {
                        var selectButton = AddProjectButton(p);
                        shownProjects.Add(p);
                        selectButton.ShowControls  = false;
                    }
                }
			}

			if (HorizontalScrollSnap)
			{
				// Looping needs copies at both ends. For shown projects A B C D the first loop
				// appends A and B, giving A B C D A B; the second puts D then C first, giving C D
				// A B C D A B. With one project A the row becomes A A A.
				if (HorizontalScrollSnap.Loop)
				{
					int total = shownProjects.Count;
					for (int i = 0;i<2; i++)
					{
						if (total > i)
							AddProjectButton(shownProjects[i]).ShowControls = false;
					}
					for (int i = 0;i<2; i++)
					{
						if (total > i)
							AddProjectButton(shownProjects[total-1-i], true).ShowControls = false;
					}
					// Two copies were put before the real first button, so the starting screen
					// moves by two to land on it.
					HorizontalScrollSnap.StartingScreen+=2;
				}
				HorizontalScrollSnap.enabled = true;
			}
			
			foreach (ProjectSelectButton button in child)
			{
				Destroy(button.gameObject);
			}

			// Shows the empty-state panel only in my-projects mode when no own project was found.
			if (ShowMyProjectsOnly && myProjectCount == 0)
			{
				NoProjectsPanel.SetActive(true);
			}

			ProjectButtons.SetActive(true);

		}));
	}

	private int GetNumMyProjects()
	{
		int projectCount = 0;
		foreach (ProjectSelectButton projectSelectButton in ProjectSelectButtons)
		{
			// A button counts as the user's own when the store does not mark its id as default.
			if (!Singleton<ProjectEditor>.Instance.Projects.IsDefault(projectSelectButton.ProjectId))
			{
				projectCount++;
			}
		}
		return projectCount;
	}

	/// <summary>
	/// Linear search that returns the first button with a matching id, or null when none matches.
	/// </summary>
	private ProjectSelectButton ButtonForId(string id)
	{
		foreach (ProjectSelectButton projectSelectButton in ProjectSelectButtons)
		{
			if (projectSelectButton.ProjectId.Equals(id))
			{
				return projectSelectButton;
			}
		}
		return null;
	}

	
	
	private void HandleDefaultsLoaded()
	{
	}


	/// <summary>
	/// Creates a button from the prefab, attaches it under the row, wires its selection and submenu
	/// events and adds it to the tracked list. AsFirstChild puts it at the start of the row, which
	/// the loop copies use.
	/// </summary>
	private ProjectSelectButton AddProjectButton(Project forProject, bool AsFirstChild = false)
	{
		var projectSelectButtonObject = UnityEngine.Object.Instantiate(ProjectSelectButtonPrefab) as GameObject;
		projectSelectButtonObject.transform.SetParent(ProjectButtons.transform);
		if (AsFirstChild) projectSelectButtonObject.transform.SetAsFirstSibling();
		// SetParent keeps world position by default, so scale, position and rotation are reset to
		// sit the button at the row's origin at unit scale.
		projectSelectButtonObject.transform.localScale = Vector3.one;
		projectSelectButtonObject.transform.localPosition = Vector3.zero;
		projectSelectButtonObject.transform.localRotation = Quaternion.identity;


		var projectSelectButton = projectSelectButtonObject.GetComponent<ProjectSelectButton>();
		projectSelectButton.ProjectsView = this;

		if (HorizontalScrollSnap && HorizontalScrollSnap.Loop) projectSelectButton.UseRoomImage = true;

		projectSelectButton.OnProjectSelected += SelectProject;
		projectSelectButton.ProjectSelectButtonSubmenuToggle+= HandleProjectSelectButtonSubmenuToggle;
		
		projectSelectButton.ProjectId = forProject.Id;

		ProjectSelectButtons.Add(projectSelectButton);
		return projectSelectButton;
	}

	/// <summary>
	/// Detaches and destroys every button, empties the list, then deletes every project in the
	/// store as well.
	/// </summary>
	public void ClearProjectList()
	{
		foreach(ProjectSelectButton projectSelectButton in ProjectSelectButtons)
		{
			projectSelectButton.OnProjectSelected -= SelectProject;
			projectSelectButton.ProjectSelectButtonSubmenuToggle-= HandleProjectSelectButtonSubmenuToggle;
			
			Destroy(projectSelectButton.gameObject);
		}

		ProjectSelectButtons.Clear();

		Singleton<ProjectEditor>.Instance.Projects.DeleteAll();
	}

	#region Projects management
	private void SelectProject(ProjectSelectButton projectSelectButton, string projectId)
	{
		if (projectId != null)
		{
			Project project = Singleton<ProjectEditor>.Instance.Projects.GetProject(projectId);

			// Default projects are never opened directly: a clone is made under a busy indicator,
			// marked as a sample clone, saved, made current and opened in the project view.
			if (Singleton<ProjectEditor>.Instance.Projects.IsDefault(projectId))
			{
				Singleton<ApplicationModel>.Instance.ShowBusy();
	            project.Clone((projectCopy, clonedOk) =>
				{
                    Singleton<ApplicationModel>.Instance.DismissBusy();

					if (clonedOk)
					{
						ProjectView.SetLatestProjectSource(ProjectView.ProjectSource.SampleProject);

                        projectCopy.IsSampleClone = true;

						Singleton<ProjectEditor>.Instance.Projects.SaveProject(projectCopy);
						Singleton<ProjectEditor>.Instance.Projects.CurrentProjectId = projectCopy.Id;
						Singleton<ProjectEditor>.Instance.Projects.ForceCurrentProjectNew();
						TransitionToNewViewAndDie(DefaultProjectViewPrefab);
					} 
					else 
					{
						Singleton<ApplicationModel>.Instance.ShowAlert("There was an issue creating the new project. Please try again", null);
					}
				});
			}
			else
			{
				// Own projects become current as they are and go through TransitionToProjectView.
				ProjectView.SetLatestProjectSource(ProjectView.ProjectSource.ExistingProject);

				Singleton<ProjectEditor>.Instance.Projects.CurrentProjectId = projectId;
				TransitionToProjectView(this);
			}
		}
		else
		{
			Debug.LogError("null Project");
		}
	}
	
	private void TransitionToProjectView(ViewController transferFromViewController)
	{
		// A project that already has products opens the summary view through TransitionToNewView;
		// an empty one opens the project view through TransitionToNewViewAndDie.
		if (Singleton<ProjectEditor>.Instance.Projects.CurrentProject.GetProducts(false, false, null).Count > 0)
		{
			transferFromViewController.TransitionToNewView(DefaultProjectSummaryViewPrefab);
		}
		else
		{
			transferFromViewController.TransitionToNewViewAndDie(DefaultProjectViewPrefab);
		}
	}

	private void DeleteProject(ProjectSelectButton button, string projectId)
	{
		// The button and stored project are removed only on confirmation; Cancel does nothing.
		string message = "Delete Project?";
		string actionMessage = "Delete";
		Singleton<ApplicationModel>.Instance.ShowAlert(message, actionMessage, () =>
		{
			button.OnProjectSelected -= SelectProject;
			ProjectSelectButtons.Remove(button);
			Destroy(button.gameObject);
			
			Singleton<ProjectEditor>.Instance.Projects.Delete(projectId);
		},
		"Cancel", () => {});
		// The submenu is hidden at once, whichever choice the user later makes in the alert.
		GlobalProjectSelectButtonSubmenu.gameObject.SetActive(false);
	}

	private void RenameProject(ProjectSelectButton button, string projectId)
	{
		Project project = Singleton<ProjectEditor>.Instance.Projects.GetProject(projectId);
		// The prompt is prefilled with the current name; on submit the name is saved and the
		// button label updated to match.
		Singleton<ApplicationModel>.Instance.ShowTextPrompt("SAVE PROJECT", "SAVE", newName =>
		                                                    {
			project.Name = newName;
			Singleton<ProjectEditor>.Instance.Projects.SaveProject(project);
			button.ProjectNameText.text = newName;
			Singleton<ApplicationModel>.Instance.ShowAlert("<b>Success!</b>\nYour project has been saved", null);
		}, project.Name, "Project Name", null);
		GlobalProjectSelectButtonSubmenu.gameObject.SetActive(false);
	}

	private void HandleProjectSelectButtonSubmenuToggle(ProjectSelectButton button,string projectId)
	{
		// Tapping the button that already owns the submenu toggles its visibility; any other
		// button takes the submenu over and shows it.
		if (GlobalProjectSelectButtonSubmenu.ProjectSelectButton != null && GlobalProjectSelectButtonSubmenu.ProjectSelectButton == button)
		{
			GlobalProjectSelectButtonSubmenu.gameObject.SetActive(!GlobalProjectSelectButtonSubmenu.gameObject.activeSelf);
		}
		else
		{
			GlobalProjectSelectButtonSubmenu.ProjectSelectButton = button;
			GlobalProjectSelectButtonSubmenu.ProjectId = projectId;
			
			// Parenting to the button's anchor and zeroing the local position puts the submenu
			// over the button; re-parenting to the shared parent with world position kept leaves
			// it at that spot.
			GlobalProjectSelectButtonSubmenu.transform.SetParent(button.ProjectSelectButtonSubmenuParent);
			GlobalProjectSelectButtonSubmenu.transform.localPosition = Vector3.zero;
			GlobalProjectSelectButtonSubmenu.transform.localScale = Vector3.one;
			
			GlobalProjectSelectButtonSubmenu.transform.SetParent(GlobalProjectSelectButtonSubmenuParent,true);
			GlobalProjectSelectButtonSubmenu.gameObject.SetActive(true);
		}
	}

	private void HideProjectSelectButtonSubmenu()
	{
		if (GlobalProjectSelectButtonSubmenu.ProjectSelectButton != null)
		{
			GlobalProjectSelectButtonSubmenu.gameObject.SetActive(false);
		}
	}

	
	/// <summary>
	/// Runs when a drag starts on the project scroll area, closing an open submenu.
	/// </summary>
	public void MouseDownEvent()
	{
		if (GlobalProjectSelectButtonSubmenu != null && GlobalProjectSelectButtonSubmenu.gameObject.activeSelf)
		{
			HideProjectSelectButtonSubmenu();
		}
	}
	#endregion

	#region NAVIGATION
	public void TransitionToNewProjectsFromMyProjects(GameObject NewProjectsPrefab)
	{
		// Destroys the view that the latest transition came from, then replaces this view with the
		// new projects view.
		ApplicationStateTransition latestTransition = Singleton<ApplicationModel>.Instance.PopLatestTransition();
		Destroy(latestTransition.FromViewController.gameObject);
		TransitionToNewViewAndDie(NewProjectsPrefab);
	}
	#endregion
	
}
