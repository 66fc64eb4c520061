/*
 * Drives the project editor screen: it switches among room-grid editing, painting, counter editing
 * and furniture editing, and it routes the save, share, close and back actions. The CurrentMode
 * setter is the hub. It hides the outgoing mode's editor component, sets up the toolbar and help
 * for the new mode, and then shows the incoming component and material tray. On a forward
 * activation the view waits for the shared room and room painter, restores a saved output image or
 * repaints, and then FinishLoadingWhenRoomReady picks the starting mode. Listeners are added when
 * the view becomes active and removed when it resigns, and the static latestProjectSource decides
 * where closing leads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Assertions;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using IO.Swagger.Model;
using TouchScript.Gestures;
using TouchScript.Layers;
using ArabicSupport;

/// <summary>
/// Implements IPointerDownHandler so that a pointer press on this view can dismiss the share
/// suggestion dialog.
/// </summary>
public class ProjectView : ViewController, IPointerDownHandler {
	/// <summary>
	/// Records how the current project was opened. TransitionToMyProjects and
	/// CleanupProjectAndTransitionBack branch on this value to decide whether to delete the project
	/// and which view to return to.
	/// </summary>
	public enum ProjectSource {
		Unknown = 0,
		ExistingProject,
		SampleProject,
		NewPhoto,
		PhotoRollPhoto
	}

	/// <summary>
	/// Each value except None has its own editor component in the CurrentMode setter. None is used
	/// as a reset value before loading and only tears down the previous mode.
	/// </summary>
	public enum ProjectViewMode {
		None = 0,
		EditingRoom,
		PaintingRoom,
		EditingCounters,
		EditingFurniture
	}

    /// <summary>
    /// Set to true only by SaveProject. When it is true, closing goes through
    /// TransitionToMyProjects and never deletes the project.
    /// </summary>
    private bool isUserSaved = false;
    public bool IsUserSaved {
        get { return isUserSaved; }
    }

    /// <summary>
    /// Static, so it is shared by every instance and outlives any one view. OnDestroy resets it to
    /// Unknown.
    /// </summary>
    protected static ProjectSource latestProjectSource = ProjectSource.Unknown;
    public static void SetLatestProjectSource(ProjectSource source) {
        latestProjectSource = source;
    }

    public ProjectToolbar ProjectToolbar;
	public RoomEditorViewComponent RoomEditorView;
	public CounterEditorViewComponent CounterEditorView;
	public FurnitureEditorViewComponent FurnitureEditorView;
	public ViewComponent PaintingEditorView;
	public MaterialTray MaterialSelector;
	public GameObject PinchPanel;
    public GameObject SuggestShareDialog;
	public GameObject MyProjectsView;
	public GameObject SampleProjectsView;
	public static SequenceHelpAffirmation OnSequenceCounterHelpAffirmation;
	public static SequenceHelpAffirmation OnSequenceTileHelpAffirmation;
	public static HelpRequestCoordinator HelpRequestManager = new HelpRequestCoordinator();
	/// <summary>
	/// Starts true, so HandleProductAssetLoadFailure stays silent until the internet check in
	/// FinishLoadingWhenRoomReady succeeds and clears it. After any warning it is set back to true,
	/// so later failures are silent until another successful check.
	/// </summary>
	protected bool hasWarnedAboutInternetStatus = true;

	private ProjectViewMode currentMode = ProjectViewMode.None;

	private ProjectViewMode lastDecorateMode = ProjectViewMode.None;
	/// <summary>
	/// Chosen lazily on first read. If tiles are not allowed but countertops are, it becomes
	/// EditingCounters; otherwise it becomes PaintingRoom. For example, with both disallowed the
	/// result is PaintingRoom. Entering any decorating mode overwrites it, but EditingRoom never
	/// does, so Decorate returns to where the user last decorated.
	/// </summary>
	private ProjectViewMode LastDecorateMode {
		get {
			if (lastDecorateMode == ProjectViewMode.None) {

				if (ApplicationConfig.AllowTiles() == false && ApplicationConfig.AllowCountertops() == true) {
					lastDecorateMode = ProjectViewMode.EditingCounters;
				} else {
					lastDecorateMode = ProjectViewMode.PaintingRoom;
				}
			}
			return lastDecorateMode;
		}
		set {
			lastDecorateMode = value;
		}
    }

    protected ProjectViewMode CurrentMode {
		get	{ return currentMode; }
		set	{
			// Assigning the current value does nothing, so callers that need the tray re-shown in
			// the same mode must call Show themselves, as SetModeWithUsages does.
			if (value != currentMode) {
				if (currentMode == ProjectViewMode.EditingRoom) {
					RoomEditorView.HideComponent(false);
				} else if (currentMode == ProjectViewMode.PaintingRoom) {
					// Painting is hidden with true while the other editors use false. Its tool
					// surfaces and debug overlay are also cleared so they don't linger over other
					// modes.
					PaintingEditorView.HideComponent(true);
					Singleton<ProjectEditor>.Instance.HideAllPaintingToolSurfaces();
					Singleton<SurfacePaintingDebugger>.Instance.Clear();
				} else if (currentMode == ProjectViewMode.EditingCounters) {
					CounterEditorView.HideComponent(false);
				} else if (currentMode == ProjectViewMode.EditingFurniture) {
					FurnitureEditorView.HideComponent(false);
				}

				currentMode = value;
				// Runs after currentMode is assigned, because LessonHelpPanel reads CurrentMode to
				// pick the lesson for the new mode.
				ProjectToolbar.Setup(currentMode);
				ExecuteBecomeActiveHelpRequest();


				// Room editing leaves LastDecorateMode untouched and hides the material tray,
				// since the grid editor shows no materials.
				if (currentMode == ProjectViewMode.EditingRoom) {
					
					RoomEditorView.ShowComponent(false);
					RoomEditorView.InitialiseToGridEditMode();
					MaterialSelector.Hide();

				} else if (currentMode == ProjectViewMode.EditingCounters) {
					LastDecorateMode = currentMode;
					Singleton<ProjectEditor>.Instance.DefaultCounterSettings.NewCounterBaseOn = false;


					// Default categories are loaded only when the tray has none, so categories set
					// by SetModeWithUsages just before the mode change are kept.
					if (MaterialSelector.CategoriesDisplayed.Count == 0) {
						MaterialSelector.SetDefaultCategoriesForProjectMode(ProjectViewMode.EditingCounters);
					}
					CounterEditorView.ShowComponent(false);
					MaterialSelector.Show();
					// Counted on every entry into a decorating mode.
					// CheckToDisplaySuggestShareDialog compares this count with
					// NumAppEditsShowShareDialog.
					Singleton<LocalData>.Instance.IncrementAppEditedCount();
				} else if (currentMode == ProjectViewMode.EditingFurniture) {
					LastDecorateMode = currentMode;
					if (MaterialSelector.CategoriesDisplayed.Count == 0) {
						MaterialSelector.SetDefaultCategoriesForProjectMode(ProjectViewMode.EditingFurniture);
					}
					MaterialSelector.Show();
					FurnitureEditorView.ShowComponent(false);
					Singleton<LocalData>.Instance.IncrementAppEditedCount();

				} else if (currentMode == ProjectViewMode.PaintingRoom) {
					// The pinch panel is turned off on entering painting, and nothing in this
					// class turns it back on.
					PinchPanel.SetActive(false);

                    LastDecorateMode = currentMode;
					PaintingEditorView.ShowComponent(true);

					if (MaterialSelector.CategoriesDisplayed.Count < 1) {
						MaterialSelector.SetDefaultCategoriesForProjectMode(ProjectViewMode.PaintingRoom);
					}
					MaterialSelector.Show();
					Singleton<LocalData>.Instance.IncrementAppEditedCount();
				}
			}
		}
	}

	/// <summary>
	/// Transitions to MyProjectsView without destroying the current project. Used when the user
	/// presses back to MyProjectsView.
	/// </summary>
	public void TransitionToMyProjects() {
		// The painting session and undo history are dropped without saving. The project stays
		// intact, and the model cache is cleared after whichever transition was chosen.
		Singleton<ProjectEditor>.Instance.RoomPainter.ClearPaintingSession();
		Singleton<ProjectEditor>.Instance.UndoManager.ClearUndoStack();
		// A project opened from the existing list returns to the previous view. Any other source
		// replaces this view with MyProjectsView.
		if (latestProjectSource == ProjectSource.ExistingProject) {
			TransitionBack();
		} else {
			TransitionToNewViewAndDie(MyProjectsView);
        }

		/// Cleanup
		Singleton<GenieDataLibrary>.Instance.ModelCache.ClearCache();
    }

    /// <summary>
    /// Used when the user  hits the Close button in project editor instead of Done
    /// </summary>
    public void CleanupProjectAndTransitionBack() {
        Singleton<ProjectEditor>.Instance.RoomPainter.ClearPaintingSession();
        Singleton<ProjectEditor>.Instance.UndoManager.ClearUndoStack();

        // The saved check comes first, so a sample or photo project the user has saved is kept
        // rather than deleted.
        if (isUserSaved) {
            TransitionToMyProjects();

            /// Cleanup
            Singleton<GenieDataLibrary>.Instance.ModelCache.ClearCache();
        } else if (latestProjectSource == ProjectSource.SampleProject || latestProjectSource == ProjectSource.PhotoRollPhoto) {
            Singleton<ProjectEditor>.Instance.DeleteCurrentProject();
            TransitionToNewViewAndDie(SampleProjectsView);
            /// Cleanup
            Singleton<GenieDataLibrary>.Instance.ModelCache.ClearCache();
        } else if (latestProjectSource == ProjectSource.NewPhoto) {

            // For a new photo, the photo is cloned before the project is deleted, so
            // NewProjectView can offer it again. Deletion and the transition wait inside the clone
            // callback and still run if cloning fails.
            RoomPhoto photo = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().Photo;
            if (photo != null) {
                photo.Clone((RoomPhoto roomPhoto, bool successful) => {
                    if (successful == true) {
                        NewProjectView.SetPhotoToRestore(roomPhoto);                      
                    }

                    Singleton<ProjectEditor>.Instance.DeleteCurrentProject();
                    TransitionBack();

                    /// Cleanup
                    Singleton<GenieDataLibrary>.Instance.ModelCache.ClearCache();
                });
            } else {
                Singleton<ProjectEditor>.Instance.DeleteCurrentProject();
                TransitionBack();
                /// Cleanup
                Singleton<GenieDataLibrary>.Instance.ModelCache.ClearCache();
            }
        } else {
            // Existing and Unknown sources are not deleted; they just return to the previous view.
            TransitionBack();
            /// Cleanup
            Singleton<GenieDataLibrary>.Instance.ModelCache.ClearCache();
        }
    }

	/// <summary>
	/// An empty usages list keeps the tray's current categories. If the mode is already the
	/// requested one, the setter does nothing, so the tray is shown explicitly. For example,
	/// calling this while in PaintingRoom with PaintingRoom and two categories replaces the
	/// categories and calls Show once.
	/// </summary>
	public void SetModeWithUsages(ProjectViewMode mode,
		List<ProductCategory.Category> usages) 
	{
		if (usages.Count > 0) {
			MaterialSelector.CategoriesDisplayed = usages;
		}
		var priorMode = CurrentMode;
		if (CurrentMode != mode) {
			CurrentMode = mode;
		}
		if (priorMode == CurrentMode) {
			MaterialSelector.Show();
		}
	}

	/// <summary>
	/// Handles ProjectEditor.OnProjectViewModeRequested.
	/// </summary>
	private void HandleProjectViewModeRequested(ProjectViewMode newMode) {		
		if (CurrentMode != newMode) {
			CurrentMode = newMode;
		}
	}

	void HandleRoomEditCancel() {
		// Cancelling the grid editor returns to the last decorating mode without saving room
		// changes.
		RequestReturnToLastDecorateMode();
	}

	// call from the HelpToggle button: help shows the lesson of the current mode
	public void HelpButtonToggle(bool value) {
		// The help panel is chosen from the current mode each time, so the toggle always shows
		// that mode's lesson.
		HelpRequestManager.SetHelpPanel(LessonHelpPanel());
		HelpRequestManager.ExecuteHelpRequest(value, GetComponent<HelpPanelTargets>().HelpPanelRectTransformTargets, 0);
	}

	private void ExecuteBecomeActiveHelpRequest() {
		HelpRequestManager.SetHelpPanel(LessonHelpPanel());
		HelpRequestManager.ExecuteBecomeActiveHelpRequest(GetComponent<HelpPanelTargets>().HelpPanelRectTransformTargets, 0);
	}

	private GameObject LessonHelpPanel() {
		HelpOverlayView lessons = Singleton<ProjectEditor>.Instance.HelpOverlayView;
		// PaintingRoom and None both fall through to the tile lesson.
		switch (CurrentMode) {
			case ProjectViewMode.EditingRoom: return lessons.RoomEditorComboHelpPanel;
			case ProjectViewMode.EditingCounters: return lessons.CounterHelpPanel;
			case ProjectViewMode.EditingFurniture: return lessons.FurnitureHelpPanel;
			default: return lessons.TileHelpPanel;
		}
	}

	// call from MaterialBrowserToggle button
	public void ShowMaterialBrowser() {
		// While help is on, this only fires the Part1_1 sequence affirmations for any subscribers
		// and does not open the browser. The browser prefab opens only when help is off.
		if (Singleton<ProjectEditor>.Instance.Settings.DefaultHelpSettings.IsHelpOn == true) {
			if (OnSequenceCounterHelpAffirmation != null) {
				OnSequenceCounterHelpAffirmation(SequenceHelpLesson.Part1_1);
			}
			if (OnSequenceTileHelpAffirmation != null) {
				OnSequenceTileHelpAffirmation(SequenceHelpLesson.Part1_1);
			}
		} else {
			TransitionToNewView(Singleton<ProjectEditor>.Instance.Settings.DefaultMaterialBrowserPrefab);
		}
    }

    // call from MaterialDetailsToggle button
    public void ShowMaterialDetails() {
        TransitionToNewView(Singleton<ProjectEditor>.Instance.Settings.DefaultMaterialDetailViewPrefab);
    }

    /// <summary>
    /// Does nothing when there is no shared room or current project. With toDefault true, the view
    /// camera is reset from the photo's camera and the room is rebuilt with the given yaw. With
    /// toDefault false, the grid is reloaded from the saved model using the room image's canvas
    /// camera.
    /// </summary>
    void HandleRoomEditReset(bool toDefault = true, float withYaw = 0f) {
		RoomManager roomManager = GetRoomManager();
		if (roomManager != null) {
			Project project = Singleton<ProjectEditor>.Instance.Projects.CurrentProject;
			if (project != null) {
				if (toDefault) 
				{
					RoomView view = project.DefaultView();
					// Cloned so that later camera edits on the view do not change the photo's own
					// transform.
					view.CameraTransform = view.Photo.CameraTransform.Clone();
					roomManager.ResetRoomViewWithYaw(view, withYaw);
				}
				else {
					roomManager.LoadRoomGridFromModel(project.DefaultView(), Singleton<ProjectEditor>.Instance.RoomImage.canvas.worldCamera, Singleton<ProjectEditor>.Instance.RoomImage);
				}
			}
		}
	}

	private RoomManager GetRoomManager() {
		return Singleton<ProjectEditor>.Instance.SharedRoomInstance;
	}

	/// <summary>
	/// Restores the surfaces captured by the last TakeSurfaceSnapshot call, which
	/// HandleRequestSnapshot makes.
	/// </summary>
	void HandleRestoreSnapshot() {
		RoomManager roomManager = GetRoomManager();
		if (roomManager != null) {
			IO.Swagger.Model.Project project = Singleton<ProjectEditor>.Instance.Projects.CurrentProject;
			if (project != null) {
				IO.Swagger.Model.RoomView defView = project.DefaultView();
				roomManager.ResetRoomToLastSnapshot(defView);
			}
		}
	}

	void EnableSurfaceMoveWidgets(bool enabled) {
		RoomManager roomManager = GetRoomManager();
		if (roomManager != null) {
			roomManager.EnableSurfaceMoveWidgets(enabled);
		}
	}

	void HandleRequestSnapshot() {
		RoomManager roomManager = GetRoomManager();
		if (roomManager != null) {
			roomManager.TakeSurfaceSnapshot();
		}
	}

	private void HandleRoomEditDone(bool hasSavedProject)
	{
		RoomManager room = GetRoomManager();
		if (room != null) {
			// The busy overlay stays up until the composite image is saved, or until the no-save
			// branch dismisses it. The work is queued with a 0.1 second delay.
			Singleton<ApplicationModel>.Instance.ShowBusy("Saving Changes");

			Loom.QueueOnMainThread(() => {

				// NOTE: store off this value BEFORE calling SaveIfNecessary,
				// since said func clears the necessary flag at the end..
				bool onlyRoomDimensionsChanged = room.IsOnlyRoomDimensionsDirty();
				bool roomDimensionsChanged = room.AreRoomDimensionsDirty();

				// When the save reports changes, the room is rebuilt before returning to
				// decorating. When nothing was saved, the mode returns at once and the busy
				// overlay closes.
				if (room.SaveIfNecessary()) {

					if (roomDimensionsChanged == true) {
						Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.HandleRoomDimensionsChanged();
					}

					// A change limited to room dimensions needs only a rerender after
					// ConstructRoom. Any other change runs the RepaintRoom coroutine, and the mode
					// switch waits for it to finish.
					if (onlyRoomDimensionsChanged == true) {
						
						StartCoroutine(Singleton<ProjectEditor>.Instance.RoomPainter.ConstructRoom(() => {
							Singleton<ProjectEditor>.Instance.RoomPainter.StartPaintingSession();
							Singleton<ProjectEditor>.Instance.RoomPainter.RerenderRoom();
							CurrentMode = LastDecorateMode;												

							Loom.QueueOnMainThread(() => {
								Singleton<ProjectEditor>.Instance.GenerateAndSaveCompositeImageInBackground(() => {
									Singleton<ApplicationModel>.Instance.DismissBusy();
								});
							}, 0.1f);

						}));
						
					} else {
						StartCoroutine(Singleton<ProjectEditor>.Instance.RoomPainter.ConstructRoom(()  => {
							Singleton<ProjectEditor>.Instance.RoomPainter.StartPaintingSession();
							StartCoroutine(Singleton<ProjectEditor>.Instance.RoomPainter.RepaintRoom(() => {
								CurrentMode = LastDecorateMode;							

								Loom.QueueOnMainThread(() => {
									Singleton<ProjectEditor>.Instance.GenerateAndSaveCompositeImageInBackground(() => {
										Singleton<ApplicationModel>.Instance.DismissBusy();
									});
								}, 0.1f);
							}));							
						}));
					}
				} else {
					CurrentMode = LastDecorateMode;
					Singleton<ApplicationModel>.Instance.DismissBusy();
				}

                // Subscribed on every Done that has a room. InitialScreenshotTaken unsubscribes
                // itself on its first call.
                ApplicationModel.OnScreenshotTaken += InitialScreenshotTaken;
            }, 0.1f);
		}
	}

	private void ShowViewModeIntro() {
	}

    /// <summary>
    /// Listeners are removed here so that static events stop reaching a view that is no longer
    /// active. Zoom is reset so the next view starts unzoomed.
    /// </summary>
    public override void WillResignActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection) {
		base.WillResignActiveView(transitionDirection);
		UnRegisterListeners();
		HelpRequestManager.ExecuteResignActiveHelpRequest();

		// Reset Zoom
		Singleton<ProjectEditor>.Instance.Zoomable.ResetZoom();
	}

	public override void DidBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection) {
		base.DidBecomeActiveView(transitionDirection);
		Singleton<ProjectEditor>.Instance.RoomImage.gameObject.SetActive(true);
	}

	public override void WillBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection) {
		base.WillBecomeActiveView(transitionDirection);

		// The test controls are looked up including inactive children, and are turned off unless
		// the service configuration allows substance tweaks.
		Singleton<ProjectEditor>.Instance.TestControls = GetComponentInChildren<SubstanceTestControls>(true);
		if (Singleton<ServiceConfiguration>.Instance.AllowSubstanceTweaks == false) {
			Singleton<ProjectEditor>.Instance.TestControls.gameObject.SetActive(false);
			Singleton<ProjectEditor>.Instance.TestControls.PaintingTestUI.SetActive(false);
		}

		// Registered for both directions. The registered flag stops a repeat activation from
		// subscribing twice.
		RegisterListeners();

		// Coming back from a child view keeps the mode and loaded room, so only the tray and help
		// are refreshed.
		if (transitionDirection == ApplicationStateTransition.ApplicationStateTransitionDirection.BACK) {
			MaterialSelector.Show();
			ExecuteBecomeActiveHelpRequest();
		}
		else { 
			Singleton<ApplicationModel>.Instance.ShowBusy("Loading project...");
			// Resetting to None tears down whatever mode a previous activation left, so the
			// starting mode chosen later always counts as a change.
			CurrentMode = ProjectViewMode.None;
			Singleton<ProjectEditor>.Instance.GetSharedRoom((RoomManager room) => {
				Singleton<ProjectEditor>.Instance.NeedRoomPainter(() => {
					RoomView view = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView();
					// A saved output image is loaded in place of a full repaint. The previous
					// output texture is destroyed first, unless the editor reports it as empty, so
					// the replaced texture is not kept alive.
					if (view.OutputImage != null) {
					    view.OutputImage.LoadImage((Texture2D loadedOutputTexture) => {
					        if (!Singleton<ProjectEditor>.Instance.OutputImageIsEmpty) {
					            UnityEngine.Object.Destroy(Singleton<ProjectEditor>.Instance.OutputImage.texture);
					        }
					        Singleton<ProjectEditor>.Instance.OutputImage.texture = loadedOutputTexture;
					        Singleton<ProjectEditor>.Instance.OutputImage.gameObject.SetActive(true);
					        Singleton<ProjectEditor>.Instance.RoomPainter.Compositor.OutputTexture = loadedOutputTexture;
					        Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.RefreshReflections();
					        Singleton<ApplicationModel>.Instance.DismissBusy();

					        FinishLoadingWhenRoomReady();
					    });
					} else {
					    StartCoroutine(Singleton<ProjectEditor>.Instance.RoomPainter.RepaintRoom(() => {
					        Singleton<ApplicationModel>.Instance.DismissBusy();
					        
					        FinishLoadingWhenRoomReady();
					    }));
					}
				});
			});
		}
    }

	private void FinishLoadingWhenRoomReady() {
		// Room objects are loaded before the mode is chosen, so the mode's editor finds them in
		// place.
		Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.LoadRoomObjectsFromModel();

		// When we load a new project we should go into edit mode
		if (Singleton<ProjectEditor>.Instance.Projects.CurrentProjectIsNew 
			&& Singleton<ProjectEditor>.Instance.Projects.IsDefaultClone(Singleton<ProjectEditor>.Instance.Projects.CurrentProjectId) == false) 
		{
			CurrentMode = ProjectViewMode.EditingRoom;
			RoomEditorView.HandleInitialAppearance(Singleton<ProjectEditor>.Instance.Projects.CurrentProjectIsNew);

		} else if (ApplicationConfig.AllowTiles() == false) {
			CurrentMode = ProjectViewMode.EditingCounters;

		} else {
			// A painting session is started only on this branch; the counters branch does not
			// start one here.
			Singleton<ProjectEditor>.Instance.RoomPainter.StartPaintingSession();
			CurrentMode = ProjectViewMode.PaintingRoom;

		}

		// A successful check arms the product-failure warning by clearing the flag. A failed check
		// alerts now and leaves the flag set so no second alert follows.
		Singleton<InternetChecker>.Instance.CheckInternet(() => {
			hasWarnedAboutInternetStatus = false;
		}, () => {
			hasWarnedAboutInternetStatus = true;
			Singleton<ApplicationModel>.Instance.ShowAlert("Internet Unreachable. Some content may not be available", "Ok");
		});

		Singleton<ProjectEditor>.Instance.Zoomable.ResetZoom();
    }

    private void OnDestroy() {
		// The static source is reset before the null check, so it is cleared even when the editor
		// singleton is gone.
		SetLatestProjectSource(ProjectSource.Unknown);
		if (Singleton<ProjectEditor>.Instance == null) {
			return;
		}

        // The room painter and shared room are released along with this view.
        Singleton<ProjectEditor>.Instance.DoneWithRoomPainter();
        Singleton<ProjectEditor>.Instance.DestroySharedRoom();
    }

	/// <summary>
	/// Makes RegisterListeners and UnRegisterListeners safe to call repeatedly. Without it, static
	/// events would gain duplicate handlers and fire them more than once.
	/// </summary>
	protected bool registered = false;
	private void RegisterListeners() {
		if (registered) {
			return;
		}
		registered = true;

		RoomEditorView.OnDone += HandleRoomEditDone;
		RoomEditorView.OnCancel += HandleRoomEditCancel;
		RoomEditorView.OnReset += HandleRoomEditReset;

		RoomEditorView.OnRoomSnapshotRestore += HandleRestoreSnapshot;
		RoomEditorView.OnRequestSnapshot += HandleRequestSnapshot;

		TouchableImageOverlay.OnTouchStart += HandleDrawingStarted;
        TouchableImageOverlay.OnTouchEnded += HandleDrawingEnded;

		ProjectEditor.OnProjectViewModeRequested += HandleProjectViewModeRequested;

		SurfaceTreatmentApplicationCache.OnProductLoadFailed += HandleProductAssetLoadFailure;
		RoomObject.OnLoadFailed += HandleProductAssetLoadFailure;
		RoomObjectManager.OnProductLoadFailure += HandleProductAssetLoadFailure;
	}

	private void UnRegisterListeners() {
		if (!registered) {
			return;
		}
		registered = false;

		RoomEditorView.OnDone -= HandleRoomEditDone;
		RoomEditorView.OnCancel -= HandleRoomEditCancel;
		RoomEditorView.OnReset -= HandleRoomEditReset;

        RoomEditorView.OnRoomSnapshotRestore -= HandleRestoreSnapshot;
		RoomEditorView.OnRequestSnapshot -= HandleRequestSnapshot;

        ProjectEditor.OnProjectViewModeRequested -= HandleProjectViewModeRequested;

		TouchableImageOverlay.OnTouchStart -= HandleDrawingStarted;
        TouchableImageOverlay.OnTouchEnded -= HandleDrawingEnded;

		SurfaceTreatmentApplicationCache.OnProductLoadFailed -= HandleProductAssetLoadFailure;
		RoomObject.OnLoadFailed -= HandleProductAssetLoadFailure;
		RoomObjectManager.OnProductLoadFailure -= HandleProductAssetLoadFailure;
    }

    /// <summary>
    /// Silent while the flag is set. The flag is set before the asynchronous check, so failures
    /// arriving meanwhile do not queue more alerts. A null product gets the generic message, and
    /// when the check finds the device online only a warning is logged.
    /// </summary>
    void HandleProductAssetLoadFailure(Product product) {
		if (!hasWarnedAboutInternetStatus) {
			string msg = (product != null) ? "Failed to load assets for " + product.FriendlyName + ". Please make sure you are connected to the internet." 
				: "Cannot connect to the internet. Please try again later.";
			hasWarnedAboutInternetStatus = true;
			Singleton<InternetChecker>.Instance.CheckInternet(() => {
				Debug.LogWarning("Product failed to load, but currently online. Maybe a spotty connection?");
			}, () => {
				Singleton<ApplicationModel>.Instance.ShowAlert(msg, "Ok");
			});
		}
	}

    /// <summary>
    /// The dialog shows only for a new project whose app edit count is still below the configured
    /// threshold. For example, with a threshold of 3 and a count of 2 it is shown, and with a count
    /// of 3 it is hidden.
    /// </summary>
    void CheckToDisplaySuggestShareDialog() {
        if (Singleton<ProjectEditor>.Instance.Projects.CurrentProjectIsNew &&
            Singleton<LocalData>.Instance.GetAppEditedCount() < Singleton<ProjectEditor>.Instance.Settings.DefaultHelpSettings.NumAppEditsShowShareDialog) {
            SuggestShareDialog.SetActive(true);
        } else {
            SuggestShareDialog.SetActive(false);
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        // Any press on this view closes the share suggestion.
        if (SuggestShareDialog.activeSelf) {
            SuggestShareDialog.SetActive(false);
        }
    }

    void HandleDrawingStarted() {
		// Hiding is delayed 0.1 seconds and any pending call on this object is cancelled first. A
		// touch that ends within the delay cancels the hide, so counters and furniture never
		// flicker.
		LeanTween.cancel(gameObject);
        LeanTween.delayedCall(gameObject, 0.1f, () => {
			Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.SetCountersShowing(false);
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.SetFurnitureShowing(false);
        });
	}

	void HandleDrawingEnded() {
		// Cancels a pending hide before showing counters and furniture again.
		LeanTween.cancel(gameObject);
        Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.SetCountersShowing(true);
		Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.SetFurnitureShowing(true);
	}

    // Call from ProjectToolbar's Configurator or PreviewAR Toggle buttons
    public void RequestEditGrid() {
		if (CurrentMode != ProjectViewMode.EditingRoom) {
			CurrentMode = ProjectViewMode.EditingRoom;
		}
	}

    // Call from ProjectToolbar's Decorate Toggle button
    public void RequestReturnToLastDecorateMode() {
		// Unlike RequestDecorateRoom, this does not start a painting session.
		CurrentMode = LastDecorateMode;
	}

    // Call from ProjectToolbar's Decorate Toggle button
    public void RequestDecorateRoom() {
        // The painting session is started before the mode change, so painting has a session when
        // it shows.
        Singleton<ProjectEditor>.Instance.RoomPainter.StartPaintingSession();
		CurrentMode = LastDecorateMode;
	}

    public void ShareButtonPressed() {
        if (SuggestShareDialog.activeSelf) {
            SuggestShareDialog.SetActive(false);
        }

        // A save runs first when the undo manager holds undoable commands or non-undoable dirty
        // changes, so the shared image reflects the latest edits.
        bool saveBeforeShare = Singleton<ProjectEditor>.Instance.UndoManager.DirtyButNotUndoable ||
                                Singleton<ProjectEditor>.Instance.UndoManager.UndoableCommandCount > 0;
        if (saveBeforeShare) {
            SaveProject(delegate () {
                ShareProject();
            });
        } else {
            ShareProject();
        }
    }

    void ShareProject() {
        Project project = Singleton<ProjectEditor>.Instance.Projects.CurrentProject;
        ImageItem imageToShare = null;
        // The composite image is used only when it is set and its file exists; otherwise the
        // original photo is shared.
        if (project.DefaultView().CompositeImage != null && project.DefaultView().CompositeImage.ImageTextureFileExists()) {
            imageToShare = project.DefaultView().CompositeImage;
        } else {
            imageToShare = project.DefaultView().Photo.Image;
        }

        if (imageToShare != null) {
            imageToShare.LoadImage(delegate (Texture2D imageTexture) {
                // The brand mark is applied under a fixed file name, and the share path is that
                // same name under persistentDataPath, so each share reuses one file.
                imageTexture.AddBrandMark(Singleton<ProjectEditor>.Instance.DefaultAppLogoTexture, "WatermarkShareProjectImage.jpg");
                NativeShare.Share("Check out my home design project - " + project.Name + " that I made!",
                    System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "WatermarkShareProjectImage.jpg"), "", "Cool Project");

                AnalyticsEngine.ControlTouchedEvent("Project Editor Share Button");

                List<Product> usedProducts = project.GetProducts(true, false, null);
                List<string> sharedProductsId = new List<string>();
                // Duplicate products are reported once. For example, products with ids A, B, A
                // produce two Shared events.
                foreach (Product product in usedProducts) {
                    if (!sharedProductsId.Contains(product.Id)) {
                        sharedProductsId.Add(product.Id);
                        AnalyticsEngine.ProductEvent("Shared", product, true, new Dictionary<string, object> {
                            { "type", "Project" },
                            { "source", "Project Editor" }
                        });
                    }
                }

                Singleton<LocalData>.Instance.IncrementAppSharedProjectViewCount();
            });
        }
    }

    public void InitialScreenshotTaken() {
        ApplicationModel.OnScreenshotTaken -= InitialScreenshotTaken;
        ShowViewModeIntro();
    }

    /// <summary>
    /// Holds the most recent slider value, so only the last change in a burst triggers the costly
    /// rerender.
    /// </summary>
    private float lastShadowValue;
    public void SetShadowStrength(float shadowStrength) {
		var project = Singleton<ProjectEditor>.Instance.Projects.CurrentProject;
		if (project != null) {
			RoomView view = project.DefaultView();
			lastShadowValue = shadowStrength;
            float shadows = shadowStrength;
			// The view's shadow value is updated at once, while the render update waits 0.1
			// seconds. For example, values 0.3 then 0.5 within that time make the first callback
			// see 0.3 ≠ 0.5 and skip, so only 0.5 rerenders. A value of zero switches the input
			// image to not use the source at all.
			view.SetShadows(shadows);

            LeanTween.delayedCall(0.1f, () => {
                if (shadows == lastShadowValue) {
                    if (shadows > 0) {
                        Singleton<ProjectEditor>.Instance.RoomPainter.InputImage.RenderStrategy = BlurStrategy.DownsampleBlurUpsample;
                    } else {
                        Singleton<ProjectEditor>.Instance.RoomPainter.InputImage.RenderStrategy = BlurStrategy.DontUseSourceAtAll;
                    }
                    Singleton<ProjectEditor>.Instance.RoomPainter.InputImage.ShadowMixingContribution = shadows;
                    Singleton<ProjectEditor>.Instance.RoomPainter.RerenderRoom();
                }
            });
        }		
	}

    /// <summary>
    /// Saves the painting session and room objects and clears undo history, but does not set
    /// isUserSaved. The busy overlay closes before the composite is generated, and the view leaves
    /// only after the composite is saved.
    /// </summary>
    public void SaveProjectAndFinishEditing() {
        Debug.LogWarning(">>> SAVE PROJECT: SaveProjectAndFinishEditing");
        Singleton<ApplicationModel>.Instance.ShowBusy("Saving Changes");
        Loom.QueueOnMainThread(() => {
            Singleton<ProjectEditor>.Instance.RoomPainter.SavePaintingSession();
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.SaveRoomObjectsToModel();
            Singleton<ProjectEditor>.Instance.UndoManager.ClearUndoStack();
            Singleton<ApplicationModel>.Instance.DismissBusy();

            Singleton<ProjectEditor>.Instance.GenerateAndSaveCompositeImageInBackground(() => {
                TransitionToMyProjects();
            });
        }, 0.1f);
    }

	/// <summary>
	/// After saving, the painting session and surface history are restarted so editing can go on in
	/// place. onSaveCompleted runs after the composite image is saved and may be null.
	/// </summary>
	public void SaveProject(Action onSaveCompleted = null) {
		Singleton<ApplicationModel>.Instance.ShowBusy("Saving Changes");
		Loom.QueueOnMainThread(() => {
			Singleton<ProjectEditor>.Instance.RoomPainter.SavePaintingSession();
            Singleton<ProjectEditor>.Instance.RoomPainter.StartPaintingSession();
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.SaveRoomObjectsToModel();
            Singleton<ProjectEditor>.Instance.CurrentRoomObjectManager.InitializeSurfaceHistory();
            Singleton<ProjectEditor>.Instance.UndoManager.ClearUndoStack();
			Singleton<ApplicationModel>.Instance.DismissBusy();
            isUserSaved = true;
			Singleton<ProjectEditor>.Instance.GenerateAndSaveCompositeImageInBackground(onSaveCompleted);
		}, 0.1f);
    }
}
