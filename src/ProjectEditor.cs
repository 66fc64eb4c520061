/*
 * Holds the editor's Inspector-configured defaults and a singleton MonoBehaviour that serves as
 * the project editor's shared hub. The singleton owns the current selections (surface treatment,
 * product, room object, design inspiration) and the active surface tool, and announces changes
 * through static delegates. It lazily resolves or instantiates its collaborators (project cache,
 * treatment cache, room object manager, room painter). It also builds RoomManager instances from
 * the current project's default room image and default view. Room construction is asynchronous
 * through callbacks: the shared room is built once for all queued callers, and the room painter is
 * reference counted, so NeedRoomPainter and DoneWithRoomPainter must be called in pairs. It also
 * captures a size-capped screenshot as the project's composite image and saves the project.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using IO.Swagger.Model;
using OpenCVForUnity;

/// <summary>
/// Serializable so these defaults appear as one group under ProjectEditor.Settings in the Inspector
/// and are saved with the scene or prefab.
/// </summary>
[System.Serializable]
public class ProjectEditorSettings
{
	public GameObject DefaultRoomObjectPrefab;
	public GameObject DefaultRoomPrefab;
	public GameObject DefaultRoomRendererPrefab;
	public GameObject DefaultRoomObjectManagerPrefab;
	public GameObject DefaultProjects;
	public GameObject DefaultMaterialBrowserPrefab;
	public GameObject DefaultMaterialDetailViewPrefab;
	
	public FillSmoothingSettings SmoothingSettings;

	public CounterSettings DefaultCounterSettings;

	public FilterSettings DefaultFilterSettings;

	/// <summary>
	/// Initial flood-fill tolerances used unless overridden in the Inspector; each pair has equal
	/// low and high values, and the validation deltas are larger than the fill deltas on every
	/// channel.
	/// </summary>
	public FloodFillSettings DefaultFillSettings = new FloodFillSettings()
	{
		FillDeltaLow = new Scalar(25f, 10f, 10f),
		FillDeltaHigh = new Scalar(25f, 10f, 10f),
		ValidationDeltaLow = new Scalar(63f, 51f, 51f),
		ValidationDeltaHigh = new Scalar(63f, 51f, 51f)
	};

	public CameraSettings DefaultCameraSettings;

	public RoomPhotoAnalysisConfig DefaultAnalysisSettings;

    public bool ReflectionSetting;
    public float WallReflectionOffsetDistance;
    public float WallReflectionProbeIntensity = 0.5f;
    public float CounterReflectionOffsetY = -20;

    public enum ToolType
	{
		NONE,
		GRID,
		COUNTER,
		PAINT,
		FILTER,
		FURNITURE
	}

	public HelpSettings DefaultHelpSettings;
}

/// <summary>
/// This is the core MonoBehaviour that manages the top level Project Editor.
/// </summary>
public class ProjectEditor : Singleton<ProjectEditor>, IProjectRoomConfigurator
{
	public Texture2D DefaultNullTexture;
	public Texture2D DefaultClearTexture;
	public Sprite DefaultNullSprite;
	public Texture2D DefaultAppLogoTexture;

	public SubstanceTestControls TestControls;

    /// <summary>
    /// When left unassigned in the Inspector, the Zoomable getter fills it with the PanZoomable on
    /// this GameObject.
    /// </summary>
    public PanZoomable zoomable;
    public PanZoomable Zoomable
    {
        get
        {
            if (zoomable == null)
            {
                zoomable = GetComponent<PanZoomable>();
            }
            return zoomable;
        }
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable are paired, so a disabled editor receives no
    /// zoom events and re-enabling does not add the handler twice.
    /// </summary>
    void OnEnable()
    {
        Zoomable.OnZoomChanged += HandleOnZoomChanged;
    }

    void OnDisable()
    {
        Zoomable.OnZoomChanged -= HandleOnZoomChanged;
    }

    /// <summary>
    /// Refreshes the painter's selection feedback on every zoom change so it matches the new view.
    /// </summary>
    void HandleOnZoomChanged(float zoom)
    {
        RoomPainter.UpdateSelectionFeedback();
    }

	protected List<ProductCategory.Category> currentlyFocusedUsages;
	public List<ProductCategory.Category> CurrentlyFocusedUsages
	{
		get
		{
			return currentlyFocusedUsages;
		}
		set
		{
			currentlyFocusedUsages = value;
		}
	}

	/// <summary>
	/// These test getters fall back to fixed defaults when no TestControls are assigned: false
	/// here, the library's "NA" config, a map scale of -1, no forced standard shader, lights on and
	/// a mip bias of 0.
	/// </summary>
	public bool TestSubstanceControlsOn
	{
		get
		{
			bool result = false;
			if (TestControls != null)
			{
				result = TestControls.UseSubstancesToggle.isOn;
			}

			return result;
		}
	}

	public SubstanceConfig TestSubstanceConfig
	{
		get
		{
			SubstanceConfig result = Singleton<GenieDataLibrary>.Instance.GetSubstanceConfig((string)"NA");
			if (TestControls != null)
			{
				result = TestControls.SubstanceConfigFromSettings;
			}

			return result;
		}
	}

	public float TestSubstanceSecondaryMapScale
	{
		get
		{
			float result = -1;
			if (TestControls != null)
			{
				result = TestControls.MapScales.value;
			}

			return result;
		}
	}

	public bool ForceUseStandardShader
	{
		get
		{
			bool result = false;
			if (TestControls != null)
			{
				result = TestControls.ForceUseStandardShader;
			}

			return result;
		}
	}

	public bool EnableSurfaceLights
	{
		get
		{
			bool result = true;
            // The toggle is read only when TestControls exist and ServiceConfiguration allows
            // substance tweaks; otherwise lights stay on.
            if (TestControls != null && Singleton<ServiceConfiguration>.Instance.AllowSubstanceTweaks)
			{
				result = TestControls.UseLightsToggle.isOn;
			}

			return result;
		}
	}

	public float MipMapBiasValue
	{
		get
		{
			float result = 0.0f;
            // Uses the same gate as EnableSurfaceLights, so the slider is ignored unless tweaks
            // are allowed.
            if (TestControls != null && Singleton<ServiceConfiguration>.Instance.AllowSubstanceTweaks)
			{
				result = TestControls.MipMapBiasSlider.value;
			}

			return result;
		}
	}

	public delegate void ProjectViewModeRequested(ProjectView.ProjectViewMode newMode);
	public static ProjectViewModeRequested OnProjectViewModeRequested;

	/// <summary>
	/// Broadcasts through the static delegate; nothing happens if no listener is subscribed.
	/// </summary>
	public static void RequestNewViewMode(ProjectView.ProjectViewMode newMode)
	{
		if (OnProjectViewModeRequested != null)
		{
			OnProjectViewModeRequested(newMode);
		}
	}


	public enum SurfaceToolType
	{
		ApplyTool,
		PolyTool,
		EraseTool,
        None
	}

	public delegate void ToolTypeChange(SurfaceToolType type);
	public static ToolTypeChange OnToolTypeChanged;

	/// <summary>
	/// Passing false only hides the polygon tool. CurrentlyActiveToolType and OnToolTypeChanged
	/// change only on activation, and choosing PolyTool also resets zoom.
	/// </summary>
	public void SetPolygonToolActive(bool active)
	{
		PolygonTool.gameObject.SetActive(active);
		if (active)
		{
			CurrentlyActiveToolType = SurfaceToolType.PolyTool;
			if (OnToolTypeChanged != null)
			{
				OnToolTypeChanged(SurfaceToolType.PolyTool);
			}
		}
	}

	/// <summary>
	/// Passing false does nothing, here and in SetEraseToolActive; the tool type changes only when
	/// another tool is activated.
	/// </summary>
	public void SetApplyToolActive(bool active)
	{
		if (active)
		{
			CurrentlyActiveToolType = SurfaceToolType.ApplyTool;
			if (OnToolTypeChanged != null)
			{
                OnToolTypeChanged(SurfaceToolType.ApplyTool);
			}
		}
	}

    public void SetEraseToolActive(bool active)
    {
        if (active)
        {
            CurrentlyActiveToolType = SurfaceToolType.EraseTool;
            if (OnToolTypeChanged != null)
            {
                OnToolTypeChanged(SurfaceToolType.EraseTool);
            }
        }
    }

    private SurfaceToolType currentlyActiveToolType = SurfaceToolType.None;
    /// <summary>
    /// Assigning PolyTool or None resets pan and zoom, while ApplyTool and EraseTool keep the
    /// current zoom. The setter itself raises no OnToolTypeChanged.
    /// </summary>
    public SurfaceToolType CurrentlyActiveToolType
    {
        get { return currentlyActiveToolType; }
        set
        {
            currentlyActiveToolType = value;
            switch (currentlyActiveToolType)
            {
                case SurfaceToolType.PolyTool:
                case SurfaceToolType.None:
                Zoomable.ResetZoom();
                break;
            }
        }
    }

    private SurfaceTreatmentApplication currentlySelectedSurfaceTreatmentApplication = null;
    /// <summary>
    /// Ignores null and any value whose product GenieDataLibrary.IsNullTreatment flags, so this
    /// setter can never clear the selection. A value equal to the current one is re-announced only
    /// when its TileRotation differs, with a missing rotation compared as the default.
    /// </summary>
    public SurfaceTreatmentApplication CurrentlySelectedSurfaceTreatmentApplication
    {
        get { return currentlySelectedSurfaceTreatmentApplication; }
        set
        {
            if (currentlySelectedSurfaceTreatmentApplication == null ||
                value == null ||
                !currentlySelectedSurfaceTreatmentApplication.Equals(value) ||
				!CurrentlySelectedSurfaceTreatmentApplication.TileRotation.GetValueOrDefault().Equals(value.TileRotation.GetValueOrDefault()))
            {
                if (value != null && !GenieDataLibrary.IsNullTreatment(value.Product))
                {
					currentlySelectedSurfaceTreatmentApplication = value;
	   				if (OnSelectedSurfaceTreatmentChanged != null)
					{
						OnSelectedSurfaceTreatmentChanged(currentlySelectedSurfaceTreatmentApplication);
					}
                }
            }
        }
    }

	public delegate void SelectedSurfaceTreatmentChanged(SurfaceTreatmentApplication surfaceTreatmentApplication);
	public static SelectedSurfaceTreatmentChanged OnSelectedSurfaceTreatmentChanged;

    /// <summary>
    /// Assigns directly and skips the null, null-treatment and change checks and
    /// OnSelectedSurfaceTreatmentChanged; this is how the selection can be set to null.
    /// </summary>
    public void SetCurrentTreatmentWithoutNotifications(SurfaceTreatmentApplication newApplication)
    {
        currentlySelectedSurfaceTreatmentApplication = newApplication;
    }

    /// <summary>
    /// Same bypass for the room object selection: no equality check and no
    /// OnSelectedRoomObjectChanged.
    /// </summary>
    public void SetCurrentProductSelectionWithoutNotifications(RoomObjectSelection newSelection)
    {
        currentlySelectedRoomObjectSelection = newSelection;
    }

    public Product currentlySelectedProduct = null;
	/// <summary>
	/// Unlike the other selections, every assignment notifies, including re-assigning the same
	/// product or null.
	/// </summary>
	public Product CurrentlySelectedProduct
	{
		get { return currentlySelectedProduct; }
		set 
		{ 
			currentlySelectedProduct = value;
			if (OnSelectedProductChanged != null)
			{		
				OnSelectedProductChanged(currentlySelectedProduct);

            }
		}
	}

    DesignInspiration currentlySelectedDesignInspiration = null;
    public DesignInspiration CurrentlySelectedDesignInspiration
    {
        get { return currentlySelectedDesignInspiration; }
        set
        {
            currentlySelectedDesignInspiration = value;
        }
    }

	public delegate void SelectedProductChanged(Product product);
	public static SelectedProductChanged OnSelectedProductChanged;

    public ProjectEditorSettings Settings;

	public DrawingSurface ReuseableSurface;

	public RawImage RoomImage;
	public RawImage OutputImage;

	public DrawingboardComponent DrawingBoard;
	public PolygonTool PolygonTool;


	public PainterSelectedSurfaceFeedback SelectedSurfaceUI; 

	public UndoManager UndoManager;

    public HelpOverlayView HelpOverlayView;

   


    private ProjectCache projects;
	/// <summary>
	/// On first access, takes the ProjectCache on this GameObject, instantiates the DefaultProjects
	/// prefab into it and sets this editor as its ConfigDelegate.
	/// </summary>
	public ProjectCache Projects
	{
		get
		{
			if (projects == null)
			{
				projects = GetComponent<ProjectCache>();
				projects.DefaultProjects = Instantiate(Settings.DefaultProjects).GetComponent<DefaultProjectSet>();
				projects.ConfigDelegate = this;
			}
			return projects;
		}
	}

	private SurfaceTreatmentApplicationCache treatmentApplicationCache;
	public SurfaceTreatmentApplicationCache TreatmentApplicationCache
	{
		get
		{
			if (treatmentApplicationCache == null)
			{
				treatmentApplicationCache = GetComponent<SurfaceTreatmentApplicationCache>();
			}
			return treatmentApplicationCache;
		}
	}

	public FloodFillSettings DefaultFloodFillSettings
	{
		get
		{
			return Settings.DefaultFillSettings;
		}
	}

	public CounterSettings DefaultCounterSettings
	{
		get
		{
			return Settings.DefaultCounterSettings;
		}
	}

	public FilterSettings DefaultFilterSettings
	{
		get
		{
			return Settings.DefaultFilterSettings;
		}
	}

	/// <summary>
	/// Hides both painting surfaces and resets zoom without changing CurrentlyActiveToolType.
	/// </summary>
	public void HideAllPaintingToolSurfaces()
	{
		DrawingBoard.gameObject.SetActive(false);
		PolygonTool.gameObject.SetActive(false);
        Zoomable.ResetZoom();
	}

	public RoomViewPainter RoomPainter;
	public Transform RoomViewPainterParent;

    /// <summary>
    /// Pixel cap on the longer side of the image captured by GenerateCompositeImage.
    /// </summary>
    private int MAX_COMPOSITE_IMAGE_DIMENSION = 1024;
    
	protected RoomObjectManager currenRoomObjectManager;

	/// <summary>
	/// If the prefab lacks a RoomObjectManager, logs an error and returns null; the field stays
	/// null, so the next access instantiates another copy.
	/// </summary>
	public RoomObjectManager CurrentRoomObjectManager
	{
		get
		{
			if (currenRoomObjectManager == null)
			{
				GameObject obj = Instantiate(Settings.DefaultRoomObjectManagerPrefab);
				currenRoomObjectManager = obj.GetComponent<RoomObjectManager>();
				if (currenRoomObjectManager == null)
				{
					Debug.LogError("You have a counter manager prefab that doesn't have a counter manager component!");
				}
			}

			return currenRoomObjectManager;
		}
	}

	Texture2D inputTexture;
	/// <summary>
	/// Updates the aspect ratio only for a real texture (1920x1080 gives about 1.78). Null displays
	/// DefaultNullTexture and keeps the previous ratio, and inputTexture always mirrors what is
	/// displayed.
	/// </summary>
	public void SetRoomImageTexture(Texture2D roomTexture)
	{
        if (roomTexture != null)
        {
            RoomImage.GetComponent<AspectRatioFitter>().aspectRatio = (float) roomTexture.width/roomTexture.height;
        }
        
		roomTexture = roomTexture == null ? DefaultNullTexture : roomTexture;
		RoomImage.texture = roomTexture;
		inputTexture = roomTexture;
	}

	/// <summary>
	/// A new 2x2 texture is created only when nothing has been set yet; after
	/// SetRoomImageTexture(null), this returns DefaultNullTexture.
	/// </summary>
	public Texture2D InputTexture
	{
		get
		{
			if (inputTexture == null)
			{
				Debug.Log("WARNING: Creating a 2x2 Input Texture!");
				inputTexture = new Texture2D(2, 2);
			}
			return inputTexture;
		}
	}

	public GameObject NewRoomRenderer()
	{
		return Instantiate(Settings.DefaultRoomRendererPrefab);
	}

	/// <summary>
	/// Every call instantiates a new room GameObject that the caller must destroy; the result is
	/// null, after an error log, if the prefab has no RoomManager.
	/// </summary>
	public RoomManager NewRoom()
	{
		GameObject go = Instantiate(Settings.DefaultRoomPrefab);
		RoomManager rv = go.GetComponent<RoomManager>();
		if (rv == null)
		{
			Debug.LogError("You have a room prefab without A");
		}

		return rv;
	}

	protected RoomManager sharedRoom;
	public RoomManager SharedRoomInstance { get { return sharedRoom; } }

	protected int sharedRoomNumber = 0;
	protected bool isBusyConstructingRoom = false;
	protected List<System.Action<RoomManager>> sharedRoomClients = new List<System.Action<RoomManager>>();
	/// <summary>
	/// Returns a cached room synchronously. Otherwise the callback is queued, and only the first
	/// queued caller starts loading the default room image. When the image arrives, one room is
	/// built, every queued client receives it, and the queue and busy flag are reset. With no
	/// current project, the callback gets null at once and is not queued.
	/// </summary>
	public void GetSharedRoom(System.Action<RoomManager> roomLoaded)
	{
		if (sharedRoom != null)
		{
			roomLoaded(sharedRoom);
			return;
		}

		Project currentProject = Projects.CurrentProject;
		if (currentProject == null)
		{
			Debug.LogWarning("Cannot get shared room without a current project");
			roomLoaded(null);
			return;
		}

		sharedRoomClients.Add(roomLoaded);
		if (!isBusyConstructingRoom)
		{
			isBusyConstructingRoom = true;
			currentProject.DefaultRoomImage((roomTexture) => 
			{
				RoomManager rv = NewRoom();
				SetRoomImageTexture(roomTexture);
				rv.LoadRoomGridFromModel(currentProject.DefaultView(), RoomImage.canvas.worldCamera, RoomImage);
				// The counter gives each rebuilt shared room a distinct name, e.g. SharedRoom(0),
				// then SharedRoom(1) after DestroySharedRoom.
				rv.gameObject.name = "SharedRoom(" + sharedRoomNumber + ")";
				sharedRoom = rv;
				sharedRoomNumber ++;
				foreach (var client in sharedRoomClients)
				{
					client(sharedRoom);
				}

				isBusyConstructingRoom = false;
				sharedRoomClients.Clear();
			});
		}
		
	}

	/// <summary>
	/// Does nothing when no shared room exists. The manager field is not cleared, but once the
	/// manager is destroyed, Unity's overloaded == null reports it as null and
	/// CurrentRoomObjectManager instantiates a new one.
	/// </summary>
	public void DestroySharedRoom()
	{
		if (sharedRoom != null)
		{
			Destroy(sharedRoom.gameObject);
			sharedRoom = null;
			if (currenRoomObjectManager != null)
			{
				Destroy(currenRoomObjectManager.gameObject);
			}
		}
	}

	/// <summary>
	/// Unlike GetSharedRoom, every call builds a new, uncached room; project defaults to the
	/// current project, and the room image texture is replaced as a side effect.
	/// </summary>
	public void RoomWithProject(System.Action<RoomManager> roomLoaded, Project project = null)
	{
		if (project == null)
		{
			project = Projects.CurrentProject;
		}
	
		project.DefaultRoomImage( (roomTexture) => 
		{
			RoomManager rv = NewRoom();
			SetRoomImageTexture(roomTexture);
			rv.LoadRoomGridFromModel(project.DefaultView(), RoomImage.canvas.worldCamera, RoomImage);
			roomLoaded(rv);
		} );
	}

	/// <summary>
	/// An existing camera FOV is kept and the default applies only when it is null. Brightness,
	/// warmth, shadows and the counter filters are always overwritten. A temporary RoomManager
	/// writes its room-view defaults into the view and is then destroyed.
	/// </summary>
	public bool ConfigureProject(Project p)
	{
		if (p.DefaultView() == null)
		{
			return false;
		}

		//Populate the default project file 
		p.DefaultView().CameraFov = p.DefaultView().CameraFov == null ? Settings.DefaultCameraSettings.DefaultFOV : p.DefaultView().CameraFov;
		p.DefaultView().Brightness = Settings.DefaultFilterSettings.DefaultBrightness;
		p.DefaultView().Warmth = Settings.DefaultFilterSettings.DefaultWarmth;
		p.DefaultView().Shadows = Settings.DefaultFilterSettings.DefaultShadows;

		p.DefaultView().BrightnessCounters = Settings.DefaultFilterSettings.DefaultBrightnessCounters;
		p.DefaultView().ColorCounters = new ColorItem().Apply(Settings.DefaultFilterSettings.DefaultColorCounters);

		//Create fake room, set defaults on it, then destroy it
		RoomManager rm = NewRoom();
		if (rm == null)
		{
			Debug.LogError("ProjectEditor - your Settings.DefaultRoomPrefab does not have a RoomMnager!");
			return false;
		}

		rm.ConfigureRoomView(p.DefaultView());

		Destroy(rm.gameObject);
		return true;
	}

	public void DeleteCurrentProject()
	{
		if (Projects.CurrentProject != null)
		{
			// The emptiness check keeps the shared DefaultClearTexture from being destroyed; only
			// a generated output texture is freed.
			if (!OutputImageIsEmpty) 
			{
				Destroy(OutputImage.texture);
			}
			OutputImage.texture = DefaultClearTexture;
			SetRoomImageTexture(null);

			Projects.Delete(Projects.CurrentProjectId);
		}
	}

	/// <summary>
	/// A missing RawImage, a null texture or DefaultClearTexture all count as empty.
	/// </summary>
	public bool OutputImageIsEmpty
	{
		get
		{
			return OutputImage == null || OutputImage.texture == null || OutputImage.texture == DefaultClearTexture;
		}
	}

    private RoomObjectSelection currentlySelectedRoomObjectSelection;
    /// <summary>
    /// Null is always assigned and announced, even when already null; a non-null value equal to the
    /// current one is ignored.
    /// </summary>
    public RoomObjectSelection CurrentlySelectedRoomObjectSelection
    {
        get { return currentlySelectedRoomObjectSelection; }
        set
        {
            if (currentlySelectedRoomObjectSelection == null ||
                value == null ||
                !currentlySelectedRoomObjectSelection.Equals(value))
            {
                currentlySelectedRoomObjectSelection = value;
                if (OnSelectedRoomObjectChanged != null)
                {
                    OnSelectedRoomObjectChanged(currentlySelectedRoomObjectSelection);
                }
            }
        }
    }

    public delegate void SelectedRoomObjectChanged(RoomObjectSelection roomObjectSelection);
    public static SelectedRoomObjectChanged OnSelectedRoomObjectChanged;

	public float YawPerIterTest = 0.25f;

	int roomPainterReferenceCount = 0;
	/// <summary>
	/// Each call must be balanced by DoneWithRoomPainter. The painter is created once under
	/// RoomViewPainterParent with its local transform reset. Only the call that raises the count to
	/// 1 clears the output image, loads the default room image and runs ConstructRoom, then calls
	/// roomPainterReady; later calls invoke it immediately.
	/// </summary>
	public void NeedRoomPainter(System.Action roomPainterReady = null)
	{
		++(roomPainterReferenceCount);
		if (RoomPainter == null)
		{
			GameObject go = Instantiate(Settings.DefaultRoomRendererPrefab);
			go.transform.SetParent(RoomViewPainterParent, false);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			RoomPainter = go.GetComponent<RoomViewPainter>();
		}
		RoomPainter.gameObject.SetActive(true);
		if (roomPainterReferenceCount == 1)
		{
			if (!OutputImageIsEmpty) 
			{
				Destroy(OutputImage.texture);
			}
			Instance.OutputImage.texture = DefaultClearTexture;
			Instance.OutputImage.gameObject.SetActive(false);
			Instance.Projects.CurrentProject.DefaultRoomImage( (roomTexture) =>
			{
				Instance.SetRoomImageTexture(roomTexture);
				StartCoroutine(RoomPainter.ConstructRoom( () => 
				{
					if (roomPainterReady != null)
					{
						roomPainterReady();
					}
				}));
			});
		}
		//Immediately invoke it since we're already setup.
		else if (roomPainterReady != null)
		{
			roomPainterReady();
		}
	}

	/// <summary>
	/// Clamping at zero keeps surplus calls from skewing the count: Need, Done, Done, Need gives 1,
	/// 0, 0, 1, so the last Need constructs the room again.
	/// </summary>
	public void DoneWithRoomPainter()
	{
		--roomPainterReferenceCount;
		if (roomPainterReferenceCount <= 0)
		{
			roomPainterReferenceCount = 0;
			if (RoomPainter != null)
			{
				RoomPainter.DestroyRoom();
				RoomPainter.gameObject.SetActive(false);
			}
			// Shows DefaultNullTexture and releases the project's loaded default room image.
			Instance.SetRoomImageTexture(null);
			if (Instance.Projects.CurrentProject != null)
			{
				Instance.Projects.CurrentProject.UnloadDefaultRoomImage();
			}
		}
	}
	/// <summary>
	/// Keeps the screen aspect while capping the longer side. For 1920x1080, aspect is 0.5625,
	/// width becomes 1024 and height floor(576) = 576. For 1080x2340, height becomes 1024 and width
	/// floor(1024 / 2.1667) = 472. Square screens take the else branch, and screens within the cap
	/// keep their native size.
	/// </summary>
	public IEnumerator GenerateCompositeImage(string imageFilename, System.Action<string, Texture2D, byte[]> compositeImageGenerated)
	{
		int resizeWidth = Screen.width;
		int resizeHeight = Screen.height;
		var screenAspect = (float) Screen.height / Screen.width;
		if (Screen.width > MAX_COMPOSITE_IMAGE_DIMENSION || Screen.height > MAX_COMPOSITE_IMAGE_DIMENSION)
		{
			if (Screen.width > Screen.height)
			{
				resizeWidth = MAX_COMPOSITE_IMAGE_DIMENSION;
				resizeHeight = Mathf.FloorToInt(screenAspect * resizeWidth);
			}
			else
			{
				resizeHeight = MAX_COMPOSITE_IMAGE_DIMENSION;
				resizeWidth = Mathf.FloorToInt(resizeHeight / screenAspect);
			}
		}
		yield return Singleton<ApplicationModel>.Instance.TakeScreenshot(imageFilename, Screen.width, Screen.height, resizeWidth, resizeHeight, (screenshotFilePath, screenshotTexture, screenshotBytes) =>
		{
			compositeImageGenerated(screenshotFilePath, screenshotTexture, screenshotBytes);
		});
	}

	public void GenerateAndSaveCompositeImageInBackground(System.Action compositeImageGenerated = null)
	{
		StartCoroutine(GenerateAndSaveCompositeImage(compositeImageGenerated));
	}

	/// <summary>
	/// Reuses the view's CompositeImage or creates a new ImageItem with fresh ids for image and
	/// thumbnail. Zoom is reset before capture. The screenshot then replaces the image file, a
	/// thumbnail is saved, both textures are destroyed, and the item is stored on the view before
	/// the project is saved.
	/// </summary>
	public IEnumerator GenerateAndSaveCompositeImage(System.Action compositeImageGenerated = null)
	{
        Zoomable.ResetZoom();
		ImageItem compositeImage = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().CompositeImage == null ?
			new ImageItem()
			{
				Id = ModelExtensions.NewGuid(),
				Image = new FileItem()
				{
					Id = ModelExtensions.NewGuid(),
					Url = "http://foo.com/image.png",
					Type = "image/png"
				},
				Thumbnail = new FileItem()
				{
					Id = ModelExtensions.NewGuid(),
					Url = "http://foo.com/thumb.png",
					Type = "image/png"
				}
			}
			:
			Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().CompositeImage;
		yield return GenerateCompositeImage(compositeImage.Image.GetFilename(), (screenshotFilePath, screenshotTexture, screenshotBytes)=>
		{
			if (File.Exists(compositeImage.ImageTextureFilePath()))
			{
				// File.Move(string, string) throws when the destination exists, so the previous
				// composite file is deleted first.
				File.Delete(compositeImage.ImageTextureFilePath());
			}
			File.Move(screenshotFilePath, compositeImage.ImageTextureFilePath());

			var screenshotThumbnail = PhotoCaptureUtils.MakeThumbnailForTexture(screenshotTexture);
			compositeImage.SaveThumbnailTexture(screenshotThumbnail);

			// The item's texture references are cleared because the textures are destroyed just
			// below.
			compositeImage.ImageTexture = null;
			compositeImage.ThumbnailTexture = null;

			Destroy(screenshotTexture);
			Destroy(screenshotThumbnail);

			Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().CompositeImage = compositeImage;
			Singleton<ProjectEditor>.Instance.Projects.SaveProject();
		});
		// Runs after the nested capture coroutine has finished.
		if (compositeImageGenerated != null)
		{
			compositeImageGenerated();
		}		
	}

}
