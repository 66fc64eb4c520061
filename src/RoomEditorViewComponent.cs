/*
 * Drives the room editor screen through its modes: the image quad editor, the photo matcher, 3D
 * grid adjustment and dimension scaling. A completed quad is sorted into seams and a surface and
 * handed to the matcher. The matcher's callback copies the matched room's transform onto the
 * original room and returns to grid mode. In grid or dimensions mode, pinch-panel gestures go to
 * the camera adjuster, to surface moves or to the size reference object, and results are sent out
 * through static delegates. The State property is the shared mode switch: each change refreshes
 * the walkthrough overlays, and the TurnGridModeOn and TurnDimensionsModeOn methods set it before
 * they broadcast controls and visibility. Listeners are attached in WillAppear and detached in
 * WillDisappear or OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.Events;
using TouchScript.Gestures;
using TouchScript;
using OpenCVForUnity;

public class RoomEditorViewComponent : ViewComponent, IHelpAnnotationContentProvider
{
	// OVERRIDE OF DEFAULT FACTORS TO IMPROVE CORNER IDENTIFICATION IN QUAD EDITOR
	public float QuadEditorEdgeMargin = 0.05f;
	/// <summary>
	/// Fraction of the image size used as the categorizer's wider tolerance. With a 1000x800 image,
	/// 0.25 gives 250x200 pixels.
	/// </summary>
	public float QuadEditorOtherMargin = 0.25f;
	/// <summary>
	/// After a successful match, the room scale is set so the ceiling measures this many
	/// centimetres. Zero or a negative value skips that step.
	/// </summary>
	public float ForcedCeilingHeightAfterQuadMatchInCm = 280.0f;

	public UnityEngine.UI.Text DebugText;

	/// <summary>
	/// These request delegates are static, so a single set of handlers is shared by every instance
	/// of the editor.
	/// </summary>
	public static RoomControlsChangeRequest OnRoomControlChangeRequest;
	public static SurfaceMoveRequest OnSurfaceMoveRequest;
	public static SurfaceMoveCompleted OnSurfaceMoveCompleted;
	public static SurfaceSelectRequest OnRequestSelectSurface;
	public static RoomDimensionsChangeRequest OnDimensionsChangeRequest;
	public static RoomCameraOrientationChangeRequest OnRoomCameraOrientationChangeRequest;

	public GameObject DimensionEditControls;
	public GameObject ScreenBasedMoveControls;

	public GridEditUIControls GridEditorControls;

	public GameObject QuadEditorContainer;

	public ImageQuadEditor QuadEditor;

	public GameObject StandardControls;

	public GameObject NewPhotoControls;

	public RoomEditorPhotoMatcherClient MatcherClient;

	public delegate void RoomControlsChangeRequest(List<RoomManager.ControlType> activeControls);

    public delegate void SurfaceMoveRequest(SurfaceManager.SurfaceType type, Vector2 screenDelta);

	public delegate void SurfaceMoveCompleted();

    public delegate SurfaceManager.SurfaceType SurfaceSelectRequest(Vector2 screenPosition, bool deselectAll);

	/// <summary>
	/// The new modifier hides an inherited member of the same name from ViewComponent.
	/// </summary>
	public new delegate void RoomDimensionsChangeRequest(float screenDelta);

	public delegate bool RoomCameraOrientationChangeRequest(Vector3 orientationDelta, bool checkValidity);

	/// <summary>
	/// The current mode is held in State. Grid and Dims are the modes the user works in, Quad is
	/// the corner-picking step, and Matching is set while the photo matcher runs.
	/// </summary>
	public enum EditingMode
	{
		EditingGrid,
		EditingDims,
		EditingQuad,
		Matching
	}
	

	public Toggle GridEditModeToggle;

	public GameObject DimensionsReadout;
	public Text MeasureText;
	public GameObject ResetButton;

	public Text FootButtonLabel;
	public Text MetersButtonLabel;

	public Color SelectedModeColor;
	public Color UnSelectedModeColor;

	public delegate void OnRoomEditingCancelled();
	public event OnRoomEditingCancelled OnCancel;

	public delegate void OnRoomEditingDone(bool hasSavedBefore);
	public event OnRoomEditingDone OnDone;

	public delegate void OnRoomEditingReset(bool toDefault = true, float withYaw = 0f);
	public event OnRoomEditingReset OnReset;

	public delegate void RoomSnapshotRequest();
	public event RoomSnapshotRequest OnRequestSnapshot;

	public delegate void RoomSnapshotRestore();
	public event RoomSnapshotRestore OnRoomSnapshotRestore;

	// May seem excessive; PinchPanel is not sufficient for the general
	// EditingMode control, and TapPanel goes to ColliderPad
	public ScreenTransformGesture PinchPanel;
	public TapGesture TapPanel;

    private bool ShowFootReadout
    {
        get
        {
            // True when the stored preference is not metric, so the readout shows feet and inches.
            return !((LocalData)Singleton<LocalData>.Instance).GetUseMetric();
        }
    }

	private SurfaceManager.SurfaceType selectedSurface = SurfaceManager.SurfaceType.NONE;

	public RoomManager TargetRoom
	{
		get 
		{
			return Singleton<ProjectEditor>.Instance.SharedRoomInstance;
		}
	}

	/// <summary>
	/// Returns null when there is no shared room, so callers must check before indexing.
	/// </summary>
	protected Dictionary<SurfaceManager.SurfaceType,SurfaceManager> Surfaces
	{
		get
		{
            if(TargetRoom == null)
            {
                return null;
            }

			return TargetRoom.Surfaces;
		}
	}

	/// <summary>
	/// Null when there is no shared room. Otherwise it is the room's sizer object, used as the
	/// known-size reference in dimensions mode.
	/// </summary>
	protected UserMovableObject KnownSizeObjectReference
	{
		get 
		{
            if(TargetRoom == null)
            {
                return null;
            }
			return TargetRoom.SizerObject;
		}
	}

	/// <summary>
	/// Starts at 1 cm, so a readout shown before any ruler event reads 0' in feet or 0.01m in
	/// metres.
	/// </summary>
	protected float lastKnownCmMeasure = 1.0f;

	public GameObject WalkthroughEdit3DGrid;
	public GameObject WalkthroughEditDimensions;
	public GameObject WalkthroughEditQuad;

	// For "Next" Animation
	private EditingMode state = EditingMode.EditingGrid;

	/// <summary>
	/// Every assignment refreshes the walkthrough overlays, so a mode change made anywhere also
	/// updates them.
	/// </summary>
	private EditingMode State
	{
		get
		{
			return state;
		}
		set
		{
			state = value;
			UpdateWalkthroughState ();
		}
	}

	private RoomEditorCameraAdjuster cameraGestureInterpreter;

	/// <summary>
	/// First hides all three walkthrough overlays, then shows at most one of them, and only while
	/// help is not showing. The grid overlay appears only in Move mode with the basic, non-advanced
	/// view.
	/// </summary>
	private void UpdateWalkthroughState()
	{
		WalkthroughEditQuad.SetActive (false);
		WalkthroughEdit3DGrid.SetActive (false);
		WalkthroughEditDimensions.SetActive (false);

		if (!Singleton<Help>.Instance.IsHelpShowing ()) 
		{
			if (State == EditingMode.EditingGrid 
				&& GridEditorControls.CurrentMode == GridEditUIControls.ModeCode.Move 
				&& !GridEditorControls.IsAdvancedView) 
			{
				WalkthroughEdit3DGrid.SetActive (true);
			} else if (State == EditingMode.EditingDims) 
			{
				WalkthroughEditDimensions.SetActive (true);
			} else if (State == EditingMode.EditingQuad) 
			{
				WalkthroughEditQuad.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Created lazily on first use, and the same instance is kept for every later gesture.
	/// </summary>
	private RoomEditorCameraAdjuster CameraGestureInterpreter
	{
		get 
		{ 
			if(cameraGestureInterpreter == null)
			{
				cameraGestureInterpreter = new RoomEditorCameraAdjuster ();
			}
			return cameraGestureInterpreter; 
		}
	}

    bool editingNewRoom;
    bool hasSavedProject;
    bool hasRoomSnapshot;


    // Use this for initialization
    void Awake () 
	{
    }

	void OnDestroy()
	{
		UnRegisterListeners ();
	}

    /// <summary>
    /// The back button is only active in initial room editing mode (i.e. after a photo is taken)
    /// so a press of back always means "back up to quad mode"
    /// </summary>
	public void BackButtonPressed()
    {
        if(!editingNewRoom)
        {
            Debug.LogWarning("Asked to go back in a project that is not new - shouldn't happen. Make sure button states are set properly");
            CancelEditing();
        }
        else
        {
			if (State == EditingMode.EditingDims) 
			{
                TurnGridModeOn();
                return;
            }
			else if (State == EditingMode.EditingGrid)
			{
				ShowQuadEditor (false);
                return;
            }

            Debug.LogWarning("getting back button callback, but not in grid or scale mode - ignoring as this should be blocked");
        }

    }

	/// <summary>
	/// Does nothing unless something is subscribed to OnCancel. The snapshot taken earlier is
	/// restored before OnCancel fires, so the listener sees the room already restored.
	/// </summary>
	public void CancelEditing()
	{
		if (OnCancel != null) 
		{
			if (hasRoomSnapshot && OnRoomSnapshotRestore != null)
			{
				OnRoomSnapshotRestore ();
			}

			OnCancel ();
		}
	}

	/// <summary>
	/// In Dims mode this finishes editing. In any other mode it advances to the dimensions step.
	/// </summary>
	public void NextStep()
	{
        if(State == EditingMode.EditingDims)
        {
            SaveAndClose();
        }
        else
        {
            SetDimensionsMode();
        }
	}

	/// <summary>
	/// The listener receives the value from before this call, so the first save of a new project
	/// reports false. The flags are updated afterwards.
	/// </summary>
	public void SaveAndClose()
    {
		if (OnDone != null) 
		{
			OnDone (hasSavedProject);
		}

        hasSavedProject = true;
        editingNewRoom = false;
    }

	/// <summary>
	/// For grid reset, we want to be able to back out (no change to actual grid)
	/// </summary>
	public void ResetEditing(float withYaw=0f)
	{
		if (OnReset != null) 
		{
			OnReset (true, withYaw);
		}

		AnalyticsEngine.ControlTouchedEvent ("Room Editor Grid Reset");
	}

	public void InitialiseToGridEditMode()
	{
		// Persistent listener 0 is switched off while isOn is set, so that listener does not run
		// from the toggle. It is switched back to RuntimeOnly, and grid mode is then entered
		// directly.
		GridEditModeToggle.onValueChanged.SetPersistentListenerState (0, UnityEventCallState.Off);
		GridEditModeToggle.isOn = true;
		GridEditModeToggle.onValueChanged.SetPersistentListenerState (0, UnityEventCallState.RuntimeOnly);

		TurnGridModeOn ();
	}

	/// <summary>
	/// Reacts only to the toggle turning on, and only if the mode is not already grid, so an off
	/// event or a repeat selection does nothing.
	/// </summary>
	public void ButtonSetGridEditorMode(bool value)
	{
		if (value && State != EditingMode.EditingGrid) 
		{
			TurnGridModeOn ();
		}
	}

	public void ButtonSetDimensionsMode(bool value)
	{
		if (value && State != EditingMode.EditingDims) 
		{
			TurnDimensionsModeOn ();
		}
	}

	/// <summary>
	/// For a new project the quad editor opens with a snapshot request. The two flags are then
	/// cleared after that call, so a cancel will not restore a snapshot for this new room.
	/// </summary>
	public void HandleInitialAppearance(bool isNewProject)
    {
		editingNewRoom = isNewProject;
		hasRoomSnapshot = false;

		StandardControls.SetActive(!isNewProject);
        NewPhotoControls.SetActive(isNewProject);

		if (editingNewRoom) 
		{
			ShowQuadEditor (true);

			// Just so there's no chance of transferring settings between different projects...
			hasRoomSnapshot = false;
			hasSavedProject = false;
		}
    }

	/// <summary>
	/// The camera defaults to a 50 degree field of view with both ceiling heights at zero. If the
	/// project's default view supplies a camera transform, both heights take the camera's Y
	/// position.
	/// </summary>
	public void ShowQuadEditor(bool shouldTakeSnapshot=false)
    {
		if (shouldTakeSnapshot && OnRequestSnapshot != null) 
		{
			OnRequestSnapshot();
			hasRoomSnapshot = true;
		}

		float ceilingHeightLow = 0;
		float ceilingHeightHigh = 0;

		IO.Swagger.Model.RoomView roomView = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView();
		float fov = 50f;
		IO.Swagger.Model.TransformItem cameraTransform = null;
		if (roomView != null) 
		{
			roomView?.ExtractStartingCameraSettings (out fov, out cameraTransform);

			if (cameraTransform != null) 
			{
				ceilingHeightLow = ceilingHeightHigh = cameraTransform.Position.Y.Value;
			}
		}

		QuadEditor.Reset (Singleton<ProjectEditor>.Instance.InputTexture, QuadEditorEdgeMargin, QuadEditorOtherMargin, 
			cameraTransform, fov, ceilingHeightLow, ceilingHeightHigh);

        // Showing the editor moves the state to EditingQuad and hides the standard, grid and
        // dimension controls. The new-photo controls are hidden only for a new room.
        QuadEditorContainer.SetActive(true);
        State = EditingMode.EditingQuad;
		StandardControls.SetActive (false);
		GridEditorControls.gameObject.SetActive (false);

        if(editingNewRoom)
        {
            NewPhotoControls.SetActive(false);
        }

		if (DimensionEditControls != null) 
		{
			DimensionEditControls.SetActive (false);
			DimensionsReadout.SetActive (false);
		}
	}

	/// <summary>
	/// Resets the room to default first. The quad is then categorized into image seams and a
	/// surface type, using tolerances in pixels. For an image of 1000x800, the defaults give
	/// (50,40) and (250,200).
	/// </summary>
	private void HandleQuadCompleted(List<Point> quad,Vector2 topLeftOffset, Vector2 imageDims)
	{
		if (OnReset != null) 
		{
			OnReset (true);
		}
			
        Vector2 wallTolerances = new Vector2(QuadEditorEdgeMargin * imageDims.x, QuadEditorEdgeMargin * imageDims.y);
        Vector2 otherTolernances = new Vector2(QuadEditorOtherMargin * imageDims.x, QuadEditorOtherMargin * imageDims.y);
        
        QuadCategorizer categorizer = new QuadCategorizer(imageDims, topLeftOffset, wallTolerances, otherTolernances);

		List<ImageSeam> seams = categorizer.QuadToSeams (quad);

		SurfaceManager.SurfaceType surface = categorizer.QuadSurface;

		// Clears the quad editor with no texture and fixed 0.05 and 0.25 margins before hiding it.
		QuadEditor.Reset (null, 0.05f, 0.25f);
		QuadEditorContainer.SetActive(false);

		// ResetMatcher returns false when the matcher is busy. In that case no match starts, and
		// only a log entry is written.
		if (MatcherClient.ResetMatcher (HandleMatchCompleted, seams, surface)) 
		{
			if (ApplicationConfig.AllowTestScreens() && DebugText != null)
			{
				DebugText.color = Color.red;
			}

			// The state is Matching while DoMatch is started. TurnGridModeOn below then sets it to
			// EditingGrid, whether or not the matcher reset succeeded.
			State = EditingMode.Matching;
			MatcherClient.DoMatch (true);
		} 
		else 
		{
			Debug.Log ("Cannot reset matcher, it's busy!");
		}

		TurnGridModeOn();
        NewPhotoControls.SetActive(true);

    }

	/// <summary>
	/// A new room goes back to the photo step through the parent ProjectView. An existing room
	/// clears the quad editor and returns to grid mode. The standard controls are shown in both
	/// cases.
	/// </summary>
	public void CancelQuadEditor()
	{
		if(editingNewRoom)
		{
			// This is horrible, but means we don't have to do refactoring where we should have just passed this object in directly
			ProjectView viewController = gameObject.GetComponentInParent<ProjectView> ();
			if (viewController != null) 
			{
                Debug.Log("TODO: We should really have a better way to transition back exactly to the photo preview screen");
                viewController.CleanupProjectAndTransitionBack();
			} 
			else 
			{
				Debug.LogError ("NO ViewController in our parentage - that's impossible!");
			}
		}
		else
		{
			QuadEditor.Reset (null, 0.05f, 0.25f);
			QuadEditorContainer.SetActive(false);
			TurnGridModeOn ();
		}


		StandardControls.SetActive (true);
	}

	/// <summary>
	/// The fitted room is applied only when the match completed and an original room exists.
	/// Otherwise the editor just returns to grid mode. The seam lines are hidden after 2 seconds on
	/// success and 1 second otherwise.
	/// </summary>
	private void HandleMatchCompleted(RoomPhotoMatcher.RoomMatchStatus status, RoomManager modifiedRoom, RoomManager originalRoom)
	{
		if (ApplicationConfig.AllowTestScreens() && DebugText != null)
		{
			DebugText.color = Color.white;
		}

		if (status == RoomPhotoMatcher.RoomMatchStatus.MATCH_COMPLETED && originalRoom != null) 
		{
			// Copies the transform of the matched room onto the room being edited.
			originalRoom.SetTransformFromRoom(modifiedRoom);

			if (ForcedCeilingHeightAfterQuadMatchInCm > 0.0f) {
				originalRoom.SetCmPerSceneUnitForCeilingHeight (ForcedCeilingHeightAfterQuadMatchInCm);
			}

			HideMatcherLinesAfter (2);

			GridEditorControls.InitialSetup (Singleton<ProjectEditor>.Instance.Settings.DefaultCameraSettings.IsPhotoFromCameraRoll);
			TurnGridModeOn ();
			originalRoom.EnableSurfaceMoveWidgets(true);
		} 
		else
		{
			HideMatcherLinesAfter (1);
			TurnGridModeOn ();
		}

	}

	private void HideMatcherLinesAfter(float delay)
	{
		// The delay is in seconds. The callback may run after this component is destroyed, and
		// Unity's overloaded null comparison catches that case, so the seams are not touched then.
		LeanTween.delayedCall (delay, () =>
		{
			if(this == null)
			{
				return;
			}

			if (MatcherClient != null)
			{
				MatcherClient.HideSeams ();
			}
		}
			
		);
	}

	#region GridEditorControlsSetup

	private void SetAdvancedMode(bool isAdvanced)
	{
		UpdateWalkthroughState ();
	}

	/// <summary>
	/// Changes the edit mode. This will modify the UI state and the thing
	/// that one is altering. 
	/// </summary>
	/// <param name="code">Code.</param>
	private void SetEditMode(GridEditUIControls.ModeCode code)
	{
        bool isMove = false;
        
		switch (code)
		{
            case GridEditUIControls.ModeCode.Move:
                isMove = true;
                CameraGestureInterpreter.Mode = RoomEditorCameraAdjuster.CameraRotationMode.None;
                break;
            case GridEditUIControls.ModeCode.Yaw:
				CameraGestureInterpreter.Mode = RoomEditorCameraAdjuster.CameraRotationMode.Yaw;
                break;
            case GridEditUIControls.ModeCode.Pitch:
				CameraGestureInterpreter.Mode = RoomEditorCameraAdjuster.CameraRotationMode.Pitch;
                break;
            case GridEditUIControls.ModeCode.Roll:
				CameraGestureInterpreter.Mode = RoomEditorCameraAdjuster.CameraRotationMode.Roll;
                break;
		}

        if(TargetRoom != null)
        {
            TargetRoom.EnableSurfaceMoveWidgets(isMove);
        }

		// This reads the control's current mode rather than the code argument.
		ScreenBasedMoveControls.SetActive(GridEditorControls.CurrentMode == GridEditUIControls.ModeCode.Move);

		UpdateWalkthroughState ();
    }
	#endregion

    /// <summary>
    /// Grid and Dims modes each install a different wall flag set, with both object visibilities
    /// hidden. The Quad and Matching states leave the visibility settings as they are.
    /// </summary>
    void SetVisibility ()
    {
		if(TargetRoom != null)
		{
			if(State == EditingMode.EditingGrid)
			{
				TargetRoom.EnableSurfaceMoveWidgets (true);

				RoomVisibilityController controller = new RoomVisibilityController (
					new WallVisibiltyFlags (false, true, true, false, false), 
					RoomVisibilityController.ObjectVisibility.Hidden, 
					RoomVisibilityController.ObjectVisibility.Hidden);

				TargetRoom.VisibilitySettings = controller;
			}
			else if(State == EditingMode.EditingDims)
			{
				TargetRoom.EnableSurfaceMoveWidgets (true);

				RoomVisibilityController controller = new RoomVisibilityController (
					new WallVisibiltyFlags (false, false, true, true, false), 
					RoomVisibilityController.ObjectVisibility.Hidden, 
					RoomVisibilityController.ObjectVisibility.Hidden);

				TargetRoom.VisibilitySettings = controller;
			}
		}
    }

    void TurnGridModeOn()
    {
		// State is set first, so the control broadcast and the visibility update below see grid
		// mode.
		State = EditingMode.EditingGrid;
	    if (ScreenBasedMoveControls != null)
        {
	        ScreenBasedMoveControls.SetActive(GridEditorControls.CurrentMode == GridEditUIControls.ModeCode.Move);
        }
        else
        {
            Debug.Log("Why is this null!");
        }

        if (DimensionEditControls != null)
        {
            DimensionEditControls.SetActive(false);
            DimensionsReadout.SetActive(false);
        }

        BroadCastControlSetRequest();

		GridEditorControls.gameObject.SetActive (true);

        SetVisibility();
    }

    public void SetDimensionsMode()
    {
		if (State != EditingMode.EditingDims) 
		{
			TurnDimensionsModeOn ();
		}
    }

    void TurnDimensionsModeOn()
    {
		State = EditingMode.EditingDims;

        if (ScreenBasedMoveControls != null)
        {
            ScreenBasedMoveControls.SetActive(false);
        }

        if (DimensionEditControls != null)
        {
            DimensionEditControls.SetActive(true);
            DimensionsReadout.SetActive(true);

            // Sends a zero delta, which raises the dimension request without asking for any change
            // in size.
            if(OnDimensionsChangeRequest != null)
            {
                OnDimensionsChangeRequest(0);
            }

            // Reapplies the stored unit. This also saves the preference again, refreshes the
            // readout and logs a unit-switch analytics event.
            if (ShowFootReadout)
            {
                SwitchToFeet();
            }
            else
            {
                SwitchToMeters();
            }
        }

		GridEditorControls.gameObject.SetActive (false);

        BroadCastControlSetRequest();

        SetVisibility();
    }

    /// <summary>
    /// Highlights the metres label, stores the metric preference and redraws the readout from the
    /// last ruler size.
    /// </summary>
    public void SwitchToMeters()
    {
        FootButtonLabel.color = UnSelectedModeColor;
        MetersButtonLabel.color = SelectedModeColor;

        LocalData.Instance.SetUseMetric(true);
        UpdateMeasure();

		AnalyticsEngine.ControlTouchedEvent ("Room Editor Switch to Meters");
    }

    public void SwitchToFeet()
    {
        FootButtonLabel.color = SelectedModeColor;
        MetersButtonLabel.color = UnSelectedModeColor;
        LocalData.Instance.SetUseMetric(false);
        UpdateMeasure();

		AnalyticsEngine.ControlTouchedEvent ("Room Editor Switch to Feet");
    }

    /// <summary>
    /// With disableAll, an empty control list is sent so every room control turns off. Otherwise
    /// the controls for the current mode are sent. Nothing happens when there are no subscribers.
    /// </summary>
    public void BroadCastControlUpdateRequest(bool disableAll)
    {
        // Matching is a long operation, we  need to restore to a snapshot on switch
        // We could just send a request with an empty list, and hence respond on leaving compensate for this
        // but that seems bad
        if(OnRoomControlChangeRequest != null)
        {
            if(disableAll)
            {
                OnRoomControlChangeRequest(new List<RoomManager.ControlType>());
            }
            else
            {
                BroadCastControlSetRequest();
            }
        }
    }

	public void SendSurfaceMoveRequest(SurfaceManager.SurfaceType type, Vector2 screenDelta)
	{
		if (OnSurfaceMoveRequest != null) 
		{
			OnSurfaceMoveRequest (type, screenDelta);
		}
	}

	/// <summary>
	/// Grid mode requests the rotate and move-geometry controls. Every other state, including Quad
	/// and Matching, requests only the dimension control.
	/// </summary>
	protected void BroadCastControlSetRequest()
    {
        List<RoomManager.ControlType> requested = new List<RoomManager.ControlType>();

		if (State == EditingMode.EditingGrid) 
		{
			requested.Add (RoomManager.ControlType.RotateRoomControl); 
			requested.Add (RoomManager.ControlType.MoveGeometryControl);
		}
		else
        {
            requested.Add(RoomManager.ControlType.ModifyDimensionsControl);
        }
		
		if (OnRoomControlChangeRequest != null)
		{
			OnRoomControlChangeRequest(requested);
		}
    }

    /// <summary>
    /// Detaches all gesture and editor listeners, hides the matcher seams and deactivates the
    /// matcher object.
    /// </summary>
    protected override void WillDisappear(bool immediate)
    {
        UnRegisterListeners();

		if (MatcherClient != null) 
		{
			MatcherClient.HideSeams ();
		}

        MatcherClient.gameObject.SetActive(false);
    }

	private RoomManager SupplyRoom()
	{
		return Singleton<ProjectEditor>.Instance.SharedRoomInstance;
	}

    /// <summary>
    /// Controls are broadcast first, and hasSavedProject is marked true. The matcher is given a
    /// room supplier. At the end a room snapshot is requested, so CancelEditing can restore it.
    /// </summary>
    protected override void WillAppear(bool immediate)
    {
        BroadCastControlSetRequest();
        hasSavedProject = true;
		
		MatcherClient.RoomSupplier = SupplyRoom;

		bool isPhotoFromCameraRoll = Singleton<ProjectEditor>.Instance.Settings.DefaultCameraSettings.IsPhotoFromCameraRoll;
		
		GridEditorControls.InitialSetup (isPhotoFromCameraRoll);

        StandardControls.SetActive(true);
        NewPhotoControls.SetActive(false);

        if (GridEditorControls.CurrentMode == GridEditUIControls.ModeCode.Move)
        {
            ScreenBasedMoveControls.SetActive(true);
        }
        
        RegisterListeners();

        // The reset button is hidden when the current project is the default clone.
        bool editingDefaultProject = Singleton<ProjectEditor>.Instance.Projects.IsDefaultClone(Singleton<ProjectEditor>.Instance.Projects.CurrentProjectId);
        ResetButton.SetActive(!editingDefaultProject);


		if (ApplicationConfig.AllowTestScreens()) 
		{
			if(DebugText != null)
			{
				DebugText.gameObject.SetActive (true);
				MatcherClient.DebugText = DebugText;
				DebugText.color = Color.white;
			}
		} 
		else 
		{
			if (DebugText != null) 
			{
				DebugText.gameObject.SetActive (false);
			}
		}

        SetVisibility();

		if (OnRequestSnapshot != null) 
		{
			OnRequestSnapshot ();
			hasRoomSnapshot = true;
		}
    }

    /// <summary>
    /// Stores the ruler length and moves the readout to the ruler. The screen point is converted
    /// into this RectTransform with a null camera, as for a screen-space overlay canvas.
    /// </summary>
    private void OnRulerSizeChanged(float rulerSizeInCm, Vector3 rulerScreenPosition)
    {
        lastKnownCmMeasure = rulerSizeInCm;

        // Sum this all up 
        Vector3 ret;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle((RectTransform)transform, new Vector2(rulerScreenPosition.x, rulerScreenPosition.y), null, out ret))
        {
            ((RectTransform)DimensionsReadout.transform).position = ret;
        }

        UpdateMeasure();
    }

    /// <summary>
    /// The factor 0.39 converts centimetres to inches, and the result is floored to whole inches.
    /// For 280 cm: 109.2, then 109 inches, then 9' 1". A whole number of feet omits the inch part,
    /// and metres show up to two decimals, for example 2.8m.
    /// </summary>
    private void UpdateMeasure()
    {
        if (ShowFootReadout)
        {
            // convert back to inches
            float sizeInInches = (lastKnownCmMeasure * 0.39f);

            // convert that to feet
            int inches = Mathf.FloorToInt(sizeInInches);

            int feet = (inches / 12);
            int inchesRemaining = (inches % 12);

            string inchString = inchesRemaining != 0 ? inchesRemaining.ToString() + "\"" : string.Empty;

            MeasureText.text = feet.ToString() + "\' " + inchString;

        }
        else
        {
            float sizeInMeters = lastKnownCmMeasure * 0.01f;
            MeasureText.text = sizeInMeters.ToString("0.##m");
        }
    }


	/// <summary>
	/// Guards against subscribing twice. RoomManager.OnRulerChanged is a static event, so it holds
	/// this component until it is unsubscribed.
	/// </summary>
	private bool registered = false;

    private void RegisterListeners()
    {
        if(!registered)
        {
            if(PinchPanel != null)
            {
                PinchPanel.gameObject.SetActive(true);
                PinchPanel.TransformStarted += PinchPanel_TransformStarted;
                PinchPanel.Transformed += PinchPanel_Transformed;
                PinchPanel.TransformCompleted += PinchPanel_TransformCompleted;
            }
            
            GridEditorControls.ModeDelegate = SetEditMode;
			GridEditorControls.AdvancedModeSwitched += SetAdvancedMode;
            QuadEditor.OnQuadCompleted += HandleQuadCompleted;

			registered = true;
			RoomManager.OnRulerChanged += OnRulerSizeChanged;
        }
    }

    private void UnRegisterListeners()
    {
		if (registered) 
		{
            if (PinchPanel != null)
            {
                PinchPanel.TransformStarted -= PinchPanel_TransformStarted;
                PinchPanel.Transformed -= PinchPanel_Transformed;
                PinchPanel.TransformCompleted -= PinchPanel_TransformCompleted;

                PinchPanel.gameObject.SetActive(false);
            }
            
			registered = false;
			GridEditorControls.ModeDelegate = null;
			GridEditorControls.AdvancedModeSwitched -= SetAdvancedMode;
            QuadEditor.OnQuadCompleted -= HandleQuadCompleted;
			RoomManager.OnRulerChanged -= OnRulerSizeChanged;
        }
    }

    /// <summary>
    /// In dimensions mode, the reference object gets the drag first. Otherwise a one-finger drag is
    /// sent as a fraction of screen height, so 108 px on a 1080 px screen gives 0.1. In grid mode,
    /// a nonzero camera delta is sent with validity checking. Otherwise a one-finger drag moves the
    /// selected surface.
    /// </summary>
    private void PinchPanel_Transformed(object sender, System.EventArgs e)
	{
        if(State == EditingMode.EditingDims)
        {
            if (KnownSizeObjectReference != null && KnownSizeObjectReference.HandleMoveContinue(Surfaces, TargetRoom.GetRoomCamera()))
            {
                return;
            }
            else if (TouchManager.Instance.NumberOfTouches == 1)
            {
                float yDrag = PinchPanel.DeltaPosition.y / Screen.height;

                if (OnDimensionsChangeRequest != null)
                {
                    OnDimensionsChangeRequest(yDrag);
                }
            }
        }
		else if (State == EditingMode.EditingGrid)
		{
			// need to reject the move if in the ScreenMove mode and not moving a surface (rotation is OK)

            Vector3 allow = CameraGestureInterpreter.HandleTouchMove(PinchPanel, sender, e);

			if(allow != Vector3.zero && OnRoomCameraOrientationChangeRequest != null)
			{
                OnRoomCameraOrientationChangeRequest(allow, true);
                return;
			}
			else if (TouchManager.Instance.NumberOfTouches == 1 && selectedSurface != SurfaceManager.SurfaceType.NONE)
			{
				SendSurfaceMoveRequest (selectedSurface, PinchPanel.DeltaPosition);
            }

        }
	}

	/// <summary>
	/// In grid mode the grid controls are hidden for the whole gesture. The camera adjuster gets
	/// the first claim on the touch, and otherwise a single touch selects the surface under it. The
	/// reference object's move start runs in any state, using the tap panel position.
	/// </summary>
	private void PinchPanel_TransformStarted(object sender, System.EventArgs e)
	{
        if (State == EditingMode.EditingGrid)
        {
			GridEditorControls.gameObject.SetActive (false);

            if (CameraGestureInterpreter.HandleTouchStart(PinchPanel, sender, e))
			{
				return;
			}
			else if(OnRequestSelectSurface != null && TouchManager.Instance.NumberOfTouches == 1)
			{
				selectedSurface = OnRequestSelectSurface (PinchPanel.ScreenPosition,false);
			}

        }

		if (KnownSizeObjectReference.HandleMoveStart (TapPanel.ScreenPosition, TargetRoom.GetRoomCamera ())) 
		{
			AnalyticsEngine.ControlTouchedEvent ("Room Editor Scale Reference Object Moved");
		}

	}

	/// <summary>
	/// In grid mode the controls come back, the camera gesture ends, every surface is deselected
	/// and move completion is announced. In dimensions mode, an end that finishes a
	/// reference-object move returns before the scale analytics event.
	/// </summary>
	private void PinchPanel_TransformCompleted(object sender, System.EventArgs e)
	{
        if (State == EditingMode.EditingGrid)
        {
			GridEditorControls.gameObject.SetActive (true);

            CameraGestureInterpreter.HandleTouchEnd(PinchPanel, sender, e);
            
			selectedSurface = SurfaceManager.SurfaceType.NONE;
			OnRequestSelectSurface (Vector2.zero, true);

			if(OnSurfaceMoveCompleted != null)
			{
				OnSurfaceMoveCompleted ();
			}

			AnalyticsEngine.ControlTouchedEvent ("Room Editor Screen Gesture - " + GridEditorControls.CurrentMode.ToString());
        }
        else if(State == EditingMode.EditingDims)
        {
            if (KnownSizeObjectReference.HandleMoveComplete())
            {
                return;
            }

			AnalyticsEngine.ControlTouchedEvent ("Room Editor Screen Scale Edited");
        }
	}

	/// <summary>
	/// Counts frames so the debug readout refreshes once every 10 frames rather than every frame.
	/// </summary>
	int debugFrameCount = 10;

	/// <summary>
	/// Only when test screens are allowed, the debug text shows the room camera's Euler angles and
	/// field of view to two decimals.
	/// </summary>
	void Update()
	{
		if (ApplicationConfig.AllowTestScreens() && DebugText != null && TargetRoom != null) 
		{
			debugFrameCount--;

			if(debugFrameCount <= 0)
			{
				debugFrameCount = 10;

				Quaternion quat = TargetRoom.GetRoomCamera ().transform.rotation;
				Vector3 euler = quat.eulerAngles;

				DebugText.text = 
					"[" 
					+ quat.eulerAngles.x.ToString ("0.##") + ", " 
					+ quat.eulerAngles.y.ToString ("0.##") + ", " 
					+ quat.eulerAngles.z.ToString ("0.##") + "] Cam FoV: " 
					+ TargetRoom.GetRoomCamera ().fieldOfView.ToString ("0.##");
			}
		}
	}

    #region IHelpAnnotationContentProvider implementation

    /// <summary>
    /// Maps help annotation ids to localisation keys. The quad tool's back button depends on
    /// whether a new room is being edited, and any unknown id returns the literal "foo".
    /// </summary>
    public string ContentForHelpById(string annotationId)
    {
		switch (annotationId) 
		{
        case "BackButtonStandardTopToolbar":
            return "HELP_ReturnToQuadTool";
        case "BackButtonQuadTool":
            if (editingNewRoom)
            {
                return "HELP_ReturnToTakePhoto";
            }
            else
            {
                return "HELP_Exit"; // Should not happen
            }
        default:
            return "foo";
		}
    }

    #endregion
}
