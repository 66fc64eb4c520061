/*
 * The view lets a user start a new project from a fresh camera photo or from a camera-roll pick. A
 * camera capture arrives in PhotoCaptured and goes to SetLastPhotoAndShowUseScreen, which shows it
 * with a use/retake panel. From there, CreateProjectFromLastPhotoTaken adds it as the current
 * project, and RetakePhotoForNewProject deletes it and reopens the camera. Camera-roll photos skip
 * that panel and become a project straight away in CreateProjectFromCameraRoll. The camera and
 * camera-roll handlers hang on static events, so each handler detaches itself when it fires or is
 * cancelled.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using IO.Swagger.Model;
using UnityEngine.UI;

public class NewProjectView : StayInPlaceViewController {
	/// <summary>
	/// Static, so every instance of this view drives one shared coordinator.
	/// </summary>
	public static HelpRequestCoordinator HelpRequestManager = new HelpRequestCoordinator();
	/// <summary>
	/// Static hand-off slot filled by SetPhotoToRestore; the next WillBecomeActiveView shows this
	/// photo on the use screen and then clears the slot.
	/// </summary>
	protected static RoomPhoto photoToRestore = null;

	public CameraPanel cameraPanel;
	public ViewComponent viewPanel;
    public FeatureIntroducerController AppIntro;
    public GameObject DefaultProjectViewPrefab;
	public GameObject MyProjectsViewPrefab;
	public GameObject UsePhotoRetakePanel;
	public Text BuildStringText;
	public HelpPanelTargets HelpPanelTargetsNewProject;
	private List<ProjectSelectButton> projectSelectButtons;
	/// <summary>
	/// The photo waiting on the use/retake panel: a retake deletes its files, and a confirm adds it
	/// as the current project.
	/// </summary>
	private RoomPhoto LastCapturedPhoto;

	public static void SetPhotoToRestore(RoomPhoto restore ) {
		photoToRestore = restore;
	}

	// Help Button toggle event purpose:
	// This function will notify the Help Request Coordinator to prepare all the help screens that are set to listen for this view's button press
	// on the target view.

	public void HelpButtonToggle(bool value)
	{
		HelpRequestManager.ExecuteHelpRequest(value, HelpPanelTargetsNewProject.HelpPanelRectTransformTargets, 0 );
		AnalyticsEngine.ControlTouchedEvent("New Project Help Button");
	}

	/// <summary>
	/// Created on first access, so Unload can loop over it even when no button was ever added.
	/// </summary>
	private List<ProjectSelectButton> ProjectSelectButtons {
		get {
			if (projectSelectButtons == null) {
				projectSelectButtons = new List<ProjectSelectButton>();
			}
			return projectSelectButtons;
		}
	}

    private void ShowViewModeIntro()
    {
        if (AppIntro.CanShow)
        {
            // The hide handler is attached only while the intro is showing and is detached in
            // HandleFeatureIntroHidden, so the internet check runs once per intro.
            AppIntro.OnFeatureHidden = HandleFeatureIntroHidden;
            AppIntro.Show();
        }
        else
        {
            AppIntro.gameObject.SetActive(false);
            // With no intro to show, the internet check runs at once instead of after the intro is
            // hidden.
            CheckInternetAndShowScreenDialog();
        }
    }

    private void HandleFeatureIntroHidden(FeatureIntroducerController source)
    {
        Debug.Log("Source " + source.DataKey + " Hidden - detaching delegate and checking intro");
        AppIntro.OnFeatureHidden = null;
        CheckInternetAndShowScreenDialog();
    }

    private void CheckInternetAndShowScreenDialog()
    {
        Singleton<InternetChecker>.Instance.CheckInternet(() =>
        {
            // The callback may arrive after the view was destroyed or deactivated; Unity's
            // overloaded equality makes a destroyed component compare equal to null.
            if (this != null && gameObject.activeSelf && viewPanel.IntroDialogPrefab != null)
            {
                viewPanel.AttemptShowIntroDialog();
            }
        },
        () =>
        {
            // In the offline branch, the alert appears only when the data library reports itself
            // available.
            GenieDataLibrary library = Singleton<GenieDataLibrary>.Instance;
            if (library.IsAvailable())
            {
                Singleton<ApplicationModel>.Instance.ShowAlert("Sorry - we can't reach the internet. Some content may not be available", "Ok");
            }
        });
    }

	public override void WillResignActiveView (ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
	{
		base.WillResignActiveView (transitionDirection);
		HelpRequestManager.ExecuteResignActiveHelpRequest();
	}

	public override void DidBecomeActiveView (ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
	{
		base.DidBecomeActiveView(transitionDirection);
        ShowViewModeIntro();

        Singleton<Profiler>.Instance.PrintProfile();
	}

	public override void WillBecomeActiveView (ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
	{
		// Starts a project fetch with an empty callback, so nothing here waits on its result.
		StartCoroutine(Singleton<ProjectEditor>.Instance.Projects.RetrieveProjects(X => { }));
		// Paired with LogMethodEnd at the end of this method to time the activation.
		Singleton<Profiler>.Instance.LogMethodStart(string.Empty);

		base.WillBecomeActiveView(transitionDirection);

		if( Singleton<ServiceConfiguration>.Instance.ShowBuildInfo ) {
			BuildStringText.text = Singleton<ServiceConfiguration>.Instance.BuildVersionDisplayString;
			BuildStringText.gameObject.SetActive( true );
		} else {
			BuildStringText.gameObject.SetActive( false );
		}

		viewPanel.gameObject.SetActive(true);

        SetupDynamicHelpTargets();
        cameraPanel.Hide();

		HelpRequestManager.ExecuteBecomeActiveHelpRequest(HelpPanelTargetsNewProject.HelpPanelRectTransformTargets, 0);

		// hide "use camera roll photo" panel
		UsePhotoRetakePanel.SetActive( false );

		// Consumed and then cleared, so a restored photo appears only on the first activation
		// after SetPhotoToRestore.
		if( photoToRestore != null ) {
			SetLastPhotoAndShowUseScreen( photoToRestore );
			photoToRestore = null;
		}

		Singleton<Profiler>.Instance.LogMethodEnd(string.Empty);
	}

	public void Unload() {
		// Each button is unloaded before its GameObject is destroyed, and the list is emptied
		// afterwards.
		foreach (ProjectSelectButton projectSelectButton in ProjectSelectButtons) {
			projectSelectButton.Unload();
			Destroy (projectSelectButton.gameObject);
		}
		ProjectSelectButtons.Clear ();
	}

	private void SetupDynamicHelpTargets() {
	}

	public void RetakePhotoForNewProject() {
		// Unloads both the image and the thumbnail and deletes the file, so the discarded capture
		// leaves nothing behind before the camera reopens.
		if (LastCapturedPhoto != null) {
			LastCapturedPhoto.Image.UnloadImage ();
			LastCapturedPhoto.Image.UnloadThumbnail ();
			LastCapturedPhoto.Image.DeleteImageItemFromDisk ();
			LastCapturedPhoto = null;
		}
		TakePhotoForNewProject ();
	}

	public void TakePhotoForNewProject() {
		UsePhotoRetakePanel.SetActive(false);
		HelpRequestManager.ExecuteResignActiveHelpRequest();
		// Clears and hides the room image so the previous photo is not visible behind the camera
		// panel.
		Singleton<ProjectEditor>.Instance.SetRoomImageTexture(null);

		Singleton<ProjectEditor>.Instance.RoomImage.gameObject.SetActive(false);

		cameraPanel.Show();
		// snap camera panel onscreen
		cameraPanel.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2 (0, 0);
		// Static events; PhotoCaptured or HandlePhotoCancelled removes both handlers again.
		CameraPanel.OnPhotoCaptured += PhotoCaptured;
		CameraPanel.OnPhotoCancelled += HandlePhotoCancelled;
		viewPanel.gameObject.SetActive(true);
	}

	private void HandlePhotoCancelled() {
		CameraPanel.OnPhotoCaptured -= PhotoCaptured;
		CameraPanel.OnPhotoCancelled -= HandlePhotoCancelled;
	}

    public void GetPhotoFromCameraRollForNewProject() {
		HelpRequestManager.ExecuteResignActiveHelpRequest();

        // subscribe to the delegate
		CameraRoll.OnCameraRollEvent -= CreateProjectFromCameraRoll;
		// Removing before adding leaves exactly one subscription even after repeated taps.
		CameraRoll.OnCameraRollEvent += CreateProjectFromCameraRoll;
		// trigger event
		CameraRoll.PromptForPhoto();
	}

	// from camera panel callback
	public void PhotoCaptured(RoomPhoto roomPhoto) {
		// Both handlers are detached together, so a capture is handled once and a later cancel
		// does nothing here.
		CameraPanel.OnPhotoCaptured -= PhotoCaptured;
		CameraPanel.OnPhotoCancelled -= HandlePhotoCancelled;
		SetLastPhotoAndShowUseScreen( roomPhoto );
	}

	private void SetLastPhotoAndShowUseScreen( RoomPhoto roomPhoto ) {
		// The room image stays cleared and hidden until the asynchronous load hands back a texture
		// in the callback below.
		LastCapturedPhoto = roomPhoto;

		Singleton<ProjectEditor>.Instance.SetRoomImageTexture(null);
		Singleton<ProjectEditor>.Instance.RoomImage.gameObject.SetActive(false);

		roomPhoto.Image.LoadImage( texture => {
			Singleton<ProjectEditor>.Instance.SetRoomImageTexture(texture);
			Singleton<ProjectEditor>.Instance.RoomImage.gameObject.SetActive(true);

			Singleton<Profiler>.Instance.PrintProfile();

		});

		// show "use camera roll photo" panel
		UsePhotoRetakePanel.SetActive(true);
		// The main panel is hidden while the use/retake panel is up; CreateProjectFromCameraRoll
		// and TakePhotoForNewProject turn it back on.
		viewPanel.gameObject.SetActive( false );
	}

	// from CameraRoll event
    public void CreateProjectFromCameraRoll(RoomPhoto roomPhoto)
    {
		// Detached before the null check, so a failed pick also ends the subscription.
		CameraRoll.OnCameraRollEvent -= CreateProjectFromCameraRoll;

		if (roomPhoto != null)
		{
			// Made current at once and flagged as a camera-roll photo before the transition to the
			// project view.
			Singleton<ProjectEditor>.Instance.Projects.AddProject(roomPhoto, makeCurrent: true);
            Singleton<ProjectEditor>.Instance.Settings.DefaultCameraSettings.IsPhotoFromCameraRoll = true;

            viewPanel.gameObject.SetActive(true);
			AnalyticsEngine.ControlTouchedEvent ("New Project Camera Roll Button");
			ProjectView.SetLatestProjectSource( ProjectView.ProjectSource.PhotoRollPhoto );
			TransitionToNewView(DefaultProjectViewPrefab);
		} else {
			Singleton<ApplicationModel>.Instance.ShowAlert("There was in issue loading photo. Please try again");
		}
    }

	// called when camera panel or image retake button dialog items are touched
	public void CreateProjectFromLastPhotoTaken() {
		// hide the retake buttons panel now that we're going forth 
		UsePhotoRetakePanel.SetActive( false );

		// The busy indicator stays up until the queued action below dismisses it.
		Singleton<ApplicationModel>.Instance.ShowBusy("Creating project");

		// dalay the action so that the ui has the change to 'breathe'
		Loom.QueueOnMainThread(() => {
			// Reads LastCapturedPhoto when the queued action runs, about 0.1 seconds later, not
			// when the button was pressed.
			Singleton<ProjectEditor>.Instance.Projects.AddProject(LastCapturedPhoto, true);
			Singleton<ProjectEditor>.Instance.Settings.DefaultCameraSettings.IsPhotoFromCameraRoll = false;
			AnalyticsEngine.ControlTouchedEvent("New Project Take A Picture Button");
			Singleton<ApplicationModel>.Instance.DismissBusy();
			ProjectView.SetLatestProjectSource( ProjectView.ProjectSource.NewPhoto );
			TransitionToNewView(DefaultProjectViewPrefab);

			}, 0.1f );
	}
}
