using DeveloperTools;
using IO.Swagger.Client;
using IO.Swagger.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Manages the high-level flow of the application.
/// 
/// The application model determines what to load in at a given time
/// and is responsible for transitioning between ViewControllers smoothly
/// 
/// ViewControllers coordinate with their children 
/// to manage the transition of views pieces themselves.
/// </summary>
public class ApplicationModel : Singleton<ApplicationModel>
{
    private const string LastSessionTimePlayerPrefKey = "LastSessionTimePlayer";

    public GameObject RootCanvas;
    public GameObject AlertCanvas;

    public GameObject HomeViewPrefab;
    public GameObject AlertDialogPrefab;
    public GameObject BusyDialogPrefab;
    public GameObject TextPromptDialogPrefab;
    public GameObject SaveDialogPrefab;

    // Keeps a track of how many busy requests have been made
    private int busyCount;

    // Lazy-loaded dialog when asked                    
	private BusyDialog busyDialog;
    /// <summary>
    /// Created on first use under AlertCanvas. The Unity null check also recreates it if the object
    /// was destroyed.
    /// </summary>
    private BusyDialog BusyDialog
	{
		get
		{
			if (busyDialog == null)
			{
				GameObject busyDialogGO = GameObject.Instantiate(BusyDialogPrefab) as GameObject;
				busyDialogGO.transform.SetParent(AlertCanvas.transform, false);
				busyDialogGO.transform.localPosition = Vector3.zero;
				busyDialogGO.transform.localScale = Vector3.one;
				busyDialog = busyDialogGO.GetComponentInChildren<BusyDialog>();
				busyDialog.OnBusyCancelled = BusyCancelled;
			}

			return busyDialog;
		}
	}

	// Lazy-loaded home view since it can be destroyed
	private ViewController homeView;
	/// <summary>
	/// Created on first use and left inactive. The Unity null check rebuilds it after it is
	/// destroyed, so callers should not keep the reference across a teardown.
	/// </summary>
	private ViewController HomeView
	{
		get
		{
			if (homeView == null)
			{
				homeView = CreateViewController(HomeViewPrefab);
                homeView.gameObject.SetActive(false);
			}
			return homeView;
		}
	}

	// Current view controller to transition from.
    public ViewController CurrentViewController;
    // Tracking device orientation
    private DeviceOrientation _currentOrientation;
    private int numTransitions;
	/// <summary>
	/// Record of the application state transitions
	/// 
	/// When the transition occurs, there is a transition object that
	/// is added to a stack. This allows for a graph like representation of the app
	/// state.
	/// 
	/// When we go back, we need to reverse the state transition making a FORWARD transition into
	/// a BACKWARD transition if we are pushing onto the stack, or doing the opposite if we are popping
	/// off the stack.
	/// 
	/// Stack holding the application states. Needed for custom back navigation
	/// </summary>
	private Stack<ApplicationStateTransition> _stateTransitionStack;

    /// <summary>
    ///  Delegate for application level event for state transitions
    /// <param name='stateTransition'>	
    /// The state transition containing the data to generate transition to
    /// </param>
    /// <param name='pushedOntoStack'>	
    /// Whether we added to the transition stack
    /// </param>
    /// </summary>
    /// <param name="stateTransition">State transition to transition too</param>
    /// <param name="pushedOntoStack">If set to <c>true</c> pushed onto the stack</param>
    /// <param name="OnTransitionComplete">Delegate function to call when the transition is complete</param>
    public delegate void ApplicationStateTransitionDelegate(ApplicationStateTransition stateTransition, bool pushedOntoStack = true, Action OnTransitionComplete = null);

	public static event ApplicationStateTransitionDelegate OnApplicationStateTransition;

    public delegate void ScreenshotToBeTakenDelegate();

    public static event ScreenshotToBeTakenDelegate OnScreenshotToBeTaken;

    public delegate void ScreenshotTakenDelegate();

    public static event ScreenshotTakenDelegate OnScreenshotTaken;

    /// <summary>
    /// Set once in Awake. When nothing was stored, or the stored text doesn't parse, the start time
    /// is DateTime.MinValue, so this becomes a very large number.
    /// </summary>
    internal static int DaysSinceLastSession { get; private set; }

    public ViewController CreateViewController(GameObject viewControllerPrefab)
    {
        GameObject viewControllerGO = GameObject.Instantiate(viewControllerPrefab) as GameObject;
        viewControllerGO.transform.SetParent(RootCanvas.transform, false);
        viewControllerGO.transform.localPosition = Vector3.zero;
        viewControllerGO.transform.localScale = Vector3.one;

        ViewController viewController = viewControllerGO.GetComponentInChildren<ViewController>();
        return viewController;
    }

    private Stack<ApplicationStateTransition> StateTransitionStack
    {
        get
        {
            if (_stateTransitionStack == null)
            {
                _stateTransitionStack = new Stack<ApplicationStateTransition>();
            }
            return _stateTransitionStack;
        }
    }
	/// <summary>
	/// Returns the latest transition on the top of the transition stack without altering the state
	/// </summary>
	public ApplicationStateTransition PeekLatestTransition()
    {
        if (StateTransitionStack.Count > 0)
        {
            return StateTransitionStack.Peek();
        }

        return null;
    }

	/// <summary>
	/// Returns the latest transition on the top of the transition stack 
	/// and updates the stack
	/// </summary>
	/// <returns></returns>
    public ApplicationStateTransition PopLatestTransition()
    {
        if (StateTransitionStack.Count > 0)
        {
            return StateTransitionStack.Pop();
        }

        return null;
    }

    public void PrintTransitionStack(string prefix)
    {
        string homeString = "[NULL HOME]";
        if (homeView != null)
        {
            homeString = "[HOME: " + homeView.gameObject.name + " (" + homeView.GetInstanceID() + ")";
        }
        string stackString = homeString + "(" + prefix + ") Stack: ";

        List<string> transitions = new List<string>();

        foreach (ApplicationStateTransition transition in StateTransitionStack)
        {
            string fromName = (transition.FromViewController != null) ? transition.FromViewController.name + "(" + transition.FromViewController.GetInstanceID() + ")" : "null";
            string toName = (transition.ToViewController != null) ? transition.ToViewController.name + "(" + transition.ToViewController.GetInstanceID() + ")" : "null";
            transitions.Add("(" + fromName + " => " + toName + " ) -> ");
        }

        // Stack enumeration runs from the top down, so the list is walked in reverse to print the
        // oldest transition first.
        for (int i = transitions.Count - 1; i >= 0; i--)
        {
            stackString += transitions[i];
        }

        Debug.Log(stackString);
    }

    /// <summary>
    /// Transitions to the previous application state and calls a function when done.
    /// </summary>
    /// <param name="OnTransitionComplete">Delegate function to call when the transition is complete</param> 
    public void TransitionBack(Action OnTransitionComplete = null)
    {
	    // A popped FORWARD entry is reversed so it leads back to where it came from. With an empty
	    // stack a BACK to home is built; if home is already current, Transition quits the app.
	    ApplicationStateTransition stateTransitionToBeMade = PopLatestTransition();
        if (stateTransitionToBeMade != null)
        {
            stateTransitionToBeMade.Reverse();
        }
		else
        {
        	Debug.Log(">>>> We are transitioning back without a transition on the stack. Creating transition back to home");
        	stateTransitionToBeMade = new ApplicationStateTransition
            {
                FromViewController = CurrentViewController,
                ToViewController = HomeView, 
                Direction = ApplicationStateTransition.ApplicationStateTransitionDirection.BACK,
            };
        }

		Transition(stateTransitionToBeMade, OnTransitionComplete);
	}

    public int NumTransition
    {
        get { return numTransitions;}
        set	{ numTransitions = value; }
    }

    /// <summary>
    /// Stack rules: FORWARD and NOOP entries with PushOntoStack are pushed. Other non-BACK entries
    /// replace the top entry. BACK entries are never pushed, since TransitionBack has already
    /// popped them.
    /// </summary>
    public void Transition(ApplicationStateTransition transition, Action OnTransitionComplete = null)
    {
        // We transition to home screen and we are already at home screen, quit application
        if (transition.Direction == ApplicationStateTransition.ApplicationStateTransitionDirection.BACK && CurrentViewController == homeView && homeView != null)
        {
            Application.Quit();
            return;
        }


        if (transition.PushOntoStack && transition.Direction != ApplicationStateTransition.ApplicationStateTransitionDirection.BACK)
        {
            // We push a forward transition if we want to put this onto the stack.
            StateTransitionStack.Push(transition);
        }
        else if (transition.Direction !=ApplicationStateTransition.ApplicationStateTransitionDirection.BACK)
        {
            // If we don't want to put this transition onto the stack, we are replacing this transition
            // so we pop the latest transition and put it back on as a forward transition.
            ApplicationStateTransition latestTransition = PopLatestTransition();
            ApplicationStateTransition newLatestTransition;
            if (latestTransition != null && latestTransition.FromViewController != null)
            {
                newLatestTransition = new ApplicationStateTransition
                {
                    FromViewController = latestTransition.FromViewController,
                    ToViewController = transition.ToViewController,
                    Direction = ApplicationStateTransition.ApplicationStateTransitionDirection.FORWARD
                };
            }
            else
            {
                newLatestTransition = new ApplicationStateTransition
                {
                    FromViewController = null,
                    ToViewController = transition.ToViewController,
                    Direction = ApplicationStateTransition.ApplicationStateTransitionDirection.FORWARD
                };
            }

            StateTransitionStack.Push(newLatestTransition);
        }

        // Finally set the current to ref to the new destination after we have pushed off it.
        CurrentViewController = transition.ToViewController;

        OnApplicationStateTransition.Invoke(transition, true, OnTransitionComplete: OnTransitionComplete);
    }

	public void ClearTransitionHistory()
	{
		StateTransitionStack.Clear ();
	}

	// Alert a message with single message button
	public void ShowAlert(string alertMessage, Action buttonOnePressed = null)
    {
        ShowAlert(alertMessage, "OK", buttonOnePressed);
    }

	// Alert with one or two buttons.
	public void ShowAlert(string alertMessage, string buttonOneText, Action buttonOnePressed = null, string buttonTwoText = null, Action buttonTwoPressed = null)
    {
        AlertDialog alertDialog = CreateAlertDialog();
        alertDialog.ShowAlert(alertMessage, buttonOneText, buttonOnePressed, buttonTwoText, buttonTwoPressed);
    }

	public void ShowTimedAlert(float secondsToShow, string alertMessage, string buttonOneText, Action buttonOnePressed, string buttonTwoText = null, Action buttonTwoPressed = null)
    {
        AlertDialog alertDialog = CreateAlertDialog();
        alertDialog.ShowTimedAlert(secondsToShow, alertMessage, buttonOneText, buttonOnePressed, buttonTwoText, buttonTwoPressed);
    }

    private AlertDialog CreateAlertDialog()
    {
        GameObject alertDialogGO = GameObject.Instantiate(AlertDialogPrefab) as GameObject;
        alertDialogGO.transform.SetParent(AlertCanvas.transform, false);
        alertDialogGO.transform.localPosition = Vector3.zero;
        alertDialogGO.transform.localScale = Vector3.one;
        AlertDialog alertDialog = alertDialogGO.GetComponentInChildren<AlertDialog>();
        return alertDialog;
    }

    public bool ShowSaveProjectDialog(string message, System.Action saveAction, System.Action continueWithoutSaveAction, bool alwaysShow = false)
    {
        return SaveChangesAlertController.ShowSaveChangesIfNecessary(SaveDialogPrefab, AlertCanvas, message, saveAction, continueWithoutSaveAction, alwaysShow);
    }

	public void ShowTextPrompt(string title, string acceptButtonText, Action<string> acceptButtonPressed, string initialText = "", string promptText = "", Action cancelButtonPressed = null)
	{
        GameObject textPromptDialog = GameObject.Instantiate(TextPromptDialogPrefab) as GameObject;

        textPromptDialog.transform.SetParent(AlertCanvas.transform, false);
        textPromptDialog.transform.localPosition = Vector3.zero;
        textPromptDialog.transform.localScale = Vector3.one;

        TextPromptDialog textPrompt = textPromptDialog.GetComponentInChildren<TextPromptDialog>();
        textPrompt.ShowTextPrompt(title, acceptButtonText, acceptButtonPressed, initialText, promptText, cancelButtonPressed);
    }

	/// <summary>
	/// Shows the busy.
	/// </summary>
	public void ShowBusy()
    {
        ShowBusy(String.Empty);
    }

	/// <summary>
	/// Shows the busy dialog with the given message
	/// </summary>
	/// <param name="busyMessage">Busy message - defaults to "Please wait.."</param>
	/// <param name="allowCancelAfterSeconds">Set to non zero if you want to allow to escape the blocking dialog. Defaults to zero (cancel not available).</param>
	public void ShowBusy(string busyMessage, float allowCancelAfterSeconds = 0)
    {
		this.BusyDialog.ShowBusy(busyMessage, allowCancelAfterSeconds);
        busyCount ++;
    }

	/// <summary>
	/// Dismisses the busy dialog. Must have a 1:1 ratio of 
	/// ShowBusy to DismissBusy calls
	/// </summary>
	public void DismissBusy()
	{
        // The counter stacks nested ShowBusy calls, so the dialog closes only on the last
        // DismissBusy. It is clamped at zero because a user cancel resets it while callers still
        // owe dismissals.
        busyCount--;

        // We may have manually dismissed so we have busy count of 0
        if (busyCount <= 0)
        {
            this.BusyDialog.DismissBusy();
	        busyCount = 0;
	    }
    }

	public delegate void UserCancelledBusyDialog();
	public static UserCancelledBusyDialog OnUserCancelledBusy;

    /// <summary>
    /// A user cancel hides the dialog whatever the count and clears it, so the DismissBusy calls
    /// still to come are harmless.
    /// </summary>
    void BusyCancelled()
    {
        this.BusyDialog.DismissBusy();
        busyCount = 0;

		if (OnUserCancelledBusy != null) 
		{
			OnUserCancelledBusy ();
		}
    }

    public string CurrentScreenName
    {
        get
        {
            return CurrentViewController.ScreenName;
        }
    }

    protected override void Awake()
    {
        DateTime lastSessionTime;
        var lastSessionTimeString = Singleton<LocalData>.Instance.GetString(LastSessionTimePlayerPrefKey, string.Empty);
        // The value is written with DateTime.ToString and read with TryParse, both in the current
        // culture, so it only round-trips if that culture matches.
        DateTime.TryParse(lastSessionTimeString, out lastSessionTime);

        DaysSinceLastSession = Convert.ToInt32((DateTime.Now - lastSessionTime).TotalDays);

        // The session age is read before base.Awake runs.
        base.Awake();
    }

   void Start()
    {
        busyCount = 0;

        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Initialize();
    }

    /// <summary>
    /// The time is saved only on resume (pauseStatus false), not on first launch.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            UpdateLastSessionTime();
        }
    }

    private static void UpdateLastSessionTime()
    {
        Singleton<LocalData>.Instance.SetString(LastSessionTimePlayerPrefKey, DateTime.Now.ToString());
    }

	private int minimumVersionAlertsShowing = 0;

	/// <summary>
	/// The counter allows only one update alert at a time. Pressing the button opens the download
	/// link and shows the alert again, so it can never be closed.
	/// </summary>
	private void ShowMinimumVersionAlert(AppClient appClient)
	{
		if ( minimumVersionAlertsShowing == 0)
		{
			minimumVersionAlertsShowing++;
			ShowAlert("Good news! There is an updated version of the app ready for download.", () => 
				{
					minimumVersionAlertsShowing--;
					Application.OpenURL(appClient.AndroidDownloadUrl);
					// Show this alert again - can't get out
					ShowMinimumVersionAlert(appClient);
				}); 
		}
	}

	void CheckVersion(AppClient client)
    {
		if (client != null)
		{
			// A missing minimum falls back to the default value of its type.
			if(ServiceConfiguration.Instance.AppVersion < client.MinAndroidVersion.GetValueOrDefault())
			{
				ShowMinimumVersionAlert(client);
			}
		}
	}

	protected enum InitializationState { None, Initializing, Initialized };
	private InitializationState state = InitializationState.None;

	/// <summary>
	/// Initialize the GenieDataLibrary and internal state Dictionaries needed by importing application functions via several REST API calls 
	/// </summary>
	void Initialize()
	{
		//Prevent multiple calls to the server to refresh the library
		if (state != InitializationState.None) 
		{
			return;
		}
		state = InitializationState.Initializing;
        Loom.Initialize();

        // Home is shown first as a NOOP entry with no origin, so it sits at the bottom of the
        // stack.
        ApplicationStateTransition initialTransition = new ApplicationStateTransition()
        {
            Direction = ApplicationStateTransition.ApplicationStateTransitionDirection.NOOP,
            FromViewController = null,
            PushOntoStack = true,
            ToViewController = HomeView,
        };
        Transition(initialTransition);

		GenieDataLibrary.OnAppClientRefreshed += CheckVersion;
		Singleton<GenieDataLibrary>.Instance.Initialize();

		// With no usable library, a busy dialog blocks the UI until the refresh callback. If there
		// is no internet the dialog stays up behind the alert.
		if (!Singleton<GenieDataLibrary>.Instance.IsAvailable())
		{
			// Server available, wait for callback
			ShowBusy("Connecting to server...");
			GenieDataLibrary.OnLibraryRefreshed.AddListener(LibraryInitialized);

			Singleton<InternetChecker>.Instance.CheckInternet(() => 
			{
				// Nothing to do - the library will be refreshed onced the server is called
			
			}, 
			() => 
			{
				Singleton<ApplicationModel>.Instance.ShowAlert("You need to be connected to the internet to proceed. Please check your connection then restart the app", "Ok", null);
			});	
		}
		else
		{
			// We have local data, so no need to asynchronously block/wait (will auto refresh in the background)
			Debug.Log("Library init from local cache - it will update in the background to get latest");
			state = InitializationState.Initialized;
		}
	}

	void LibraryInitialized()
	{
		// The refresh event can fire before the library is usable, so this waits for a usable one.
		// It then dismisses the busy dialog once and unsubscribes.
		if (state == InitializationState.Initializing && Singleton<GenieDataLibrary>.Instance.IsAvailable())
		{
			DismissBusy();
			state = InitializationState.Initialized;
			GenieDataLibrary.OnLibraryRefreshed.RemoveListener(LibraryInitialized);
		}
	}

	private bool takingScreenshot = false;

	public bool TakingScreenshot
    {
        get
        {
            return takingScreenshot;
        }
    }

    /// <summary>
    /// Only one capture runs at a time; later calls yield each frame until it finishes. The scene
    /// is switched to hidden walls and opaque objects for the capture, then put back.
    /// </summary>
    public IEnumerator TakeScreenshot(string filename, int width, int height, int resizeWidth, int resizeHeight, Action<string, Texture2D, byte[]> result)
    {
        while (takingScreenshot)
        {
            yield return true;
        }

        takingScreenshot = true;

        RoomVisibilityController visibiltySettingsBeforeScreenshot = Singleton<ProjectEditor>.Instance.SharedRoomInstance.VisibilitySettings;
        RoomVisibilityController visibilitySettings = new RoomVisibilityController(
            new WallVisibiltyFlags(false, false, false, false, false),
            RoomVisibilityController.ObjectVisibility.Opaque,
            RoomVisibilityController.ObjectVisibility.Opaque
        );

        Singleton<ProjectEditor>.Instance.SharedRoomInstance.VisibilitySettings = visibilitySettings;
        HideEverything.Hide(HideEverything.HideReason.VIEW_EDITED_PROJECT);

        if (OnScreenshotToBeTaken != null)
        {
            OnScreenshotToBeTaken.Invoke();
        }

        // ReadPixels must run after rendering has finished, or the frame is incomplete. The
        // rectangle is centred: a 1000x800 capture on a 1920x1080 screen starts at (460,140).
        yield return new WaitForEndOfFrame();
        Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height), 0, 0);
        screenShot.Apply();

        // The flag is cleared and the scene restored before resizing, so the scene goes back as
        // soon as the pixels are read.
        takingScreenshot = false;

        HideEverything.Show();
        Singleton<ProjectEditor>.Instance.SharedRoomInstance.VisibilitySettings = visibiltySettingsBeforeScreenshot;

        if (OnScreenshotTaken != null)
        {
            OnScreenshotTaken.Invoke();
        }

        // The full-size texture is destroyed, and the resized one is handed to the callback. The
        // PNG is written to persistentDataPath as filename.png, replacing any earlier file with
        // that name.
        var resizeTexture = screenShot.ResizeAndCropAsNeeded(resizeWidth, resizeHeight);

        Destroy(screenShot);

        screenShot = resizeTexture;

        byte[] bytes = screenShot.EncodeToPNG();
        string screenshotPath = System.IO.Path.Combine(Application.persistentDataPath, filename + ".png");
        System.IO.File.WriteAllBytes(screenshotPath, bytes);

        result.Invoke(screenshotPath, screenShot, bytes);
    }
}
