/*
 * Loads a selected project's default room image into an OpenCV Mat and runs the room matcher over
 * it. Each intermediate snapshot the matcher reports through AddToHistory becomes a texture in a
 * step history, which NextHistory, PrevHistory and the timed AnimateDisplay page through in
 * OutputImage. Debug drawings such as seams, test quads and segment comparisons are painted onto
 * one shared DrawingBoard Mat and copied into DrawingBoardTexture for OutputOverlay. A lazily
 * built RoomManager, whose camera takes the project's stored field of view and transform, backs
 * the matcher, the cut tester and the touch handlers that move surfaces and yaw the camera. Touch
 * and quad listeners are attached in OnEnable, and OnDisable detaches them and returns the canvas
 * to overlay mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IO.Swagger.Model;

using UnityEngine;
using UnityEngine.UI;

using OpenCVForUnity;

using TouchScript.Gestures;

// this is a view dedicated to testing the functionality of the RoomPhotoMatcher and RoomCutter classes
// it is not expected to make a production build of the app, but it will live in the project structure
// it is dependent on the view for creating new projects -> and the project editor itself
// :. once a test image is selected, it will compare that image to the base room image and produce matrices and images showing their process
public class AnalysisTestView : ViewController
{
#region view life cycle
    ///////////////////////////////////////////////////////////////////////////////

    protected static AnalysisTestView debugTesterViewer ;

    /// <summary>
    /// Returns the cached instance, or looks up a GameObject named "AnalysisTestView" (the name
    /// OnEnable assigns) and caches its component. If no such object exists it returns null, and
    /// the lookup is tried again on the next call.
    /// </summary>
    public static AnalysisTestView DebugTesterViewer()
    {
        if (debugTesterViewer == null)
        {
            GameObject go = GameObject.Find("AnalysisTestView") ;
            if( go != null)
            {
                debugTesterViewer = go.GetComponent<AnalysisTestView>() ;
            }

        }

        return debugTesterViewer ;
    }
  
    public override void WillBecomeActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        base.WillBecomeActiveView(transitionDirection);
        // LoadProjects calls Unload first, so coming back to this view rebuilds the button grid
        // instead of adding duplicate buttons.
        LoadProjects();
    }

    public override void DidResignActiveView(ApplicationStateTransition.ApplicationStateTransitionDirection transitionDirection)
    {
        Unload();
        base.DidResignActiveView(transitionDirection);
    }

    /// <summary>
    /// Tears down everything LoadProjects and Room built. Each button's preview texture is
    /// destroyed on its own, because destroying a GameObject does not free a Texture2D its RawImage
    /// refers to.
    /// </summary>
    public void Unload()
    {
        foreach (ProjectSelectButton projectSelectionButton in ProjectSelectButtons)
        {
            if (projectSelectionButton != null)
            {
                RawImage roomTexturePreview = projectSelectionButton.GetComponent<RawImage>();
                if (roomTexturePreview != null)
                {
                    if (roomTexturePreview.texture != null)
                    {
                        GameObject.Destroy(roomTexturePreview.texture);
                    }
                }

                if (projectSelectionButton.gameObject != null)
                {
                    GameObject.Destroy(projectSelectionButton.gameObject);
                }
            }
        }

        if (room != null)
        {
            if (room.gameObject != null)
            {
                GameObject.Destroy(room.gameObject);
                // Clearing the field lets the Room property build a fresh RoomManager on its next
                // access.
                room = null;
            }
        }

        ProjectSelectButtons.Clear();
    }
#endregion

 ///////////////////////////////////////////////////////////////////////////////
 public ImageQuadEditor QuadEditor ;
 public RawImage OutputImage ;
 /// <summary>
 /// Assigning a new source discards the overlay texture and Mat, so both are rebuilt at the new
 /// image size the next time they are used.
 /// </summary>
 public Texture2D SourceTexture
 {
     set
     {
         sourceTexture = value;
        if(drawingBoardTexture != null)
        {
            Destroy(drawingBoardTexture) ;
            drawingBoardTexture = null ;
        }
         if(drawingBoardOverlay != null)
         {
             drawingBoardOverlay.Dispose() ;
             drawingBoardOverlay = null ;
         }
     }
     get
     {
         return sourceTexture ;
     }
 }
 private Texture2D sourceTexture ;

 public GameObject ProjectButtonGrid;
 public GameObject ProjectSelectButtonPrefab;
 public Text DbgOutput;

 private Mat currentMat ;
 private OpenCVForUnity.Mat drawingBoardOverlay ;
 private Texture2D drawingBoardTexture ;

 public OpenCVForUnity.Mat DrawingBoard
 {
     get
     {
         // Rebuilt when it is missing or its column count no longer matches the texture width. It
         // is a 4-channel 8-bit Mat, so that matToTexture2D can copy it into the overlay texture.
         if(drawingBoardOverlay == null || drawingBoardOverlay.cols() != DrawingBoardTexture.width)
         {
             if(drawingBoardOverlay != null)
             {
                 drawingBoardOverlay.Dispose() ;
             }
             drawingBoardOverlay = new OpenCVForUnity.Mat(DrawingBoardTexture.height, DrawingBoardTexture.width, OpenCVForUnity.CvType.CV_8UC4) ;
         }
         return drawingBoardOverlay ;
     }
 }

 public Texture2D DrawingBoardTexture
 {
     get
     {
         // With no source image a 2x2 placeholder is made. Otherwise the texture copies the
         // source's size and format without mipmaps, so a 1024x576 source gives a 1024x576 board.
         if(drawingBoardTexture == null || (sourceTexture != null && sourceTexture.width != drawingBoardTexture.width))
         {
           Texture2D tex = sourceTexture != null ? sourceTexture : null ;
           if(tex == null)
           {
             drawingBoardTexture = new Texture2D(2,2);
           }
           else
           {
             if(drawingBoardTexture != null)
             {
               Destroy(drawingBoardTexture) ;
             }
             drawingBoardTexture = new Texture2D(tex.width, tex.height, tex.format, false) ;
           }
         }
       return drawingBoardTexture ;
     }
 }

 protected List<LineSegment> SeamSegments
 {
     get
     {
         if(segments == null)
         {
             segments = new List<LineSegment>() ;
         }
         return segments ;
     }
 }
 private List<LineSegment> segments ;

 private List<HistoryStep> History
 {
     get
     {
         if(history == null)
         {
             history = new List<HistoryStep>() ;
         }
         return history ;
     }
 }
 private List<HistoryStep> history ;

 /// <summary>
 /// One recorded stage of processing: a caption and a texture copy of the Mat at that point.
 /// ClearHistory destroys these textures.
 /// </summary>
 public struct HistoryStep
 {
     public string Desc ;
     public Texture2D Texture ;
 }

 /// <summary>
 /// Index of the step Display shows. DisplayAllSteps resets it and AnimateDisplay advances it.
 /// </summary>
 private int historyIndex ;

 /// <summary>
 /// Moves one step forward and clamps at the last step. With an empty history the index becomes -1,
 /// and Display then does nothing.
 /// </summary>
 public void NextHistory()
 {
     historyIndex ++ ;
     if(historyIndex > History.Count - 1)
     {
         historyIndex = History.Count - 1 ;
     }
     Display() ;
 }

 public void PrevHistory()
 {
     // Moves one step back and clamps at zero.
     historyIndex -- ;
     if(historyIndex < 0)
     {
         historyIndex = 0 ; 
     }
     Display() ;
 }

 [Serializable]
 public struct TestSegmentInput
 {
     public Vector2 Pt1 ;
     public Vector2 Pt2 ;
     public EdgeType.EdgeCode Code ;
 }
 /// <summary>
 /// Filled in from the inspector. TestSegment and TestProxy read it on every access.
 /// </summary>
 public TestSegmentInput TestInput ;
 public float TestLineOrient ;
 public List<OpenCVForUnity.Point> TestQuad ;

 /// <summary>
 /// Logs a fixed four-point quad before and after CVUtils.ClockwiseifyQuad, which reorders the
 /// array in place through ref. Some of the points have negative coordinates, so they lie outside
 /// the image area.
 /// </summary>
 public void LineSegmentTest()
 {
     OpenCVForUnity.Point[] pts = new OpenCVForUnity.Point[]
     {
         new OpenCVForUnity.Point(-190,-102),
         new OpenCVForUnity.Point(-180,576),
         new OpenCVForUnity.Point(1023,574),
         new OpenCVForUnity.Point(1023,-130)
     } ;
     string msg = "Before; " ;
     foreach(OpenCVForUnity.Point pt in pts)
     {
         msg += pt.ToString() + ", " ;
     }
     Debug.Log(msg) ;
     CVUtils.ClockwiseifyQuad(ref pts) ;
     msg = "After: " ;
     foreach(OpenCVForUnity.Point pt in pts)
     {
         msg += pt.ToString() + ", " ;
     }
     Debug.Log(msg) ;
 }
 protected LineSegment TestSegment
 {
     get
     {
         // A new segment is built on every access, so inspector edits to TestInput take effect
         // straight away.
         return new LineSegment(new OpenCVForUnity.Point(TestInput.Pt1.x, TestInput.Pt1.y), new OpenCVForUnity.Point(TestInput.Pt2.x, TestInput.Pt2.y), "TestSegment") ;
     }
 }

 /// <summary>
 /// Always builds a new matcher, and with it a new room, before analysing.
 /// </summary>
 public void TestAnalyze()
 {
     CreateRoomMatcher() ;
     roomMatcher.ProcessRequest(RoomPhotoMatcher.MatchRequestType.ANALYZE_ONLY) ;
 }

 public void TestCategorize(bool reAnalyze)
 {
     // Reuses the existing matcher and its earlier results, unless a fresh run is asked for or no
     // matcher exists yet.
     if(reAnalyze || roomMatcher == null)
     {
         CreateRoomMatcher() ;
     }
     roomMatcher.ProcessRequest(RoomPhotoMatcher.MatchRequestType.CATEGORIZE_ONLY) ;
 }

 public void TestMatch(bool reAnalyze)
 {
     if(reAnalyze || roomMatcher == null)
     {
         CreateRoomMatcher() ;
     }
     roomMatcher.ProcessRequest(RoomPhotoMatcher.MatchRequestType.MATCH_ONLY) ;
 }

 // Setup the display for the input image
 private void Display()
 {
     // Guards against an empty history or an index that was clamped to -1.
     if(History.Count < 1 || historyIndex > History.Count - 1 || historyIndex < 0)
     {
         return ;
     }
     OutputImage.texture = History[historyIndex].Texture ;
     // The material's main texture is set as well as the RawImage texture, so both show the same
     // step.
     OutputImage.material.mainTexture = History[historyIndex].Texture ;
     DbgOutput.text = History[historyIndex].Desc ;
 }

 // Clears the DrawingBoard
 private void ClearBoard()
 {
     // Scalar.all(0) zeroes all four channels, alpha included, leaving an empty overlay.
     DrawingBoard.setTo(Scalar.all(0)) ;
     Utils.matToTexture2D(DrawingBoard, DrawingBoardTexture) ;
     OutputOverlay.texture = DrawingBoardTexture ;
     OutputOverlay.material.mainTexture = DrawingBoardTexture ;
 }

 // Draws the rooms initialization edges for comparison
 private void DrawEdges()
 {
     // Same as ClearBoard, but the matcher's segments and seams are drawn before the copy.
     DrawingBoard.setTo(Scalar.all(0)) ;
     DrawMatcherSeams() ;
     Utils.matToTexture2D(DrawingBoard, DrawingBoardTexture) ;
     OutputOverlay.texture = DrawingBoardTexture ;
     OutputOverlay.material.mainTexture = DrawingBoardTexture ;
 }

 private RoomPhotoMatcher roomMatcher ;

 /// <summary>
 /// Drops any earlier matcher and destroys the room, so Room rebuilds it with the current project's
 /// camera settings. currentMat is null until a project image has loaded.
 /// </summary>
 private RoomPhotoMatcher CreateRoomMatcher()
 {
     if(roomMatcher != null) {
         roomMatcher = null ;
     }
     DestroyRoom() ;
     // Status updates go to the empty OnRoomMatchUpdate, and each intermediate Mat goes to
     // AddToHistory.
     roomMatcher = new RoomPhotoMatcher(currentMat, Room, new RoomPhotoMatcher.RoomMatchResultHandler(OnRoomMatchUpdate), AddToHistory) ;
     return roomMatcher ;
 }

 protected void DestroyRoom()
 {
     if(room != null)
     {
         Destroy(room.gameObject) ;
         room = null ;
     }
 }

 private RoomManager room ;
 protected RoomManager Room
 {
     get
     {
         if(room == null)
         {
             // The first access switches the parent canvas to ScreenSpaceCamera at plane distance
             // 10. OnDisable switches it back to ScreenSpaceOverlay.
             Canvas canvas = gameObject.GetComponentInParent<Canvas>() ;
             canvas.renderMode = RenderMode.ScreenSpaceCamera ;
             canvas.planeDistance = 10f ;
             room = Singleton<ProjectEditor>.Instance.NewRoom() ;
             room.DefaultWidth = 12 ;
             room.DefaultDepth = 16 ;
             room.ForceDefaultRoomSize(canvas.worldCamera, OutputImage) ;
             // The field of view is applied only above 10 degrees, so the 0 default before any
             // project is selected keeps the camera's own value.
             if(camFOV > 10f)
             {
                 room.GetRoomCamera().fieldOfView = camFOV ;
             }
             if(camTransform != null)
             {
                 camTransform.ApplyToTransform(room.GetRoomCamera().transform) ;
                 if(RemoveYawFromCameraItem)
                 {
                    // Zeroing only the y Euler angle removes the stored yaw and keeps pitch and
                    // roll.
                    Vector3 angles = room.GetRoomCamera().transform.rotation.eulerAngles ;
                    angles.y = 0f ;
                    Quaternion rot = Quaternion.Euler(angles) ;
                    room.GetRoomCamera().transform.rotation = rot ;
                 }
             }
             room.gameObject.name = "RoomMatcher-Room" ;
         }

         return room ;
     }
 }

 #region testing controls

 public bool RemoveYawFromCameraItem = true ;
 /// <summary>
 /// Needs a selected image. When the project model is found, its default view's room grid is loaded
 /// into Room first, so the seam set handed to the cutter matches that project.
 /// </summary>
 public void ShowCutTester()
 {
     if(SourceTexture == null || currentMat == null)
     {
         Debug.Log("Select an image, first.") ;
         return ;
     }
     CloseCutterButton.gameObject.SetActive(true) ;
     CutTester.gameObject.SetActive(true) ;
    ProjectCache projectManager = Singleton<ProjectEditor>.Instance.Projects ;
    Project model =  projectManager.GetProject(projectId) ;
    if(model != null)
    {
      Canvas canvas = gameObject.GetComponentInParent<Canvas>() ;
      Room.LoadRoomGridFromModel(model.DefaultView(), canvas.worldCamera, OutputImage) ;
    }
     CutTester.CutTest(Room.CreateSeamsSet(), SourceTexture) ;
 }

 public ReflectionCutterTester CutTester ;
 public Button CloseCutterButton ;
 public RawImage OutputOverlay ;

 public void HideCutTester()
 {
     CutTester.gameObject.SetActive(false) ;
     CloseCutterButton.gameObject.SetActive(false) ;
     // The room is reactivated here because UserTestQuad hides it.
     Room.gameObject.SetActive(true) ;
 }

 private void OnEnable()
 {
     RegisterListeners() ;
     gameObject.name = "AnalysisTestView" ;
 }

 private void OnDisable()
 {
     if(roomMatcher != null) {
       roomMatcher = null ;
     }
     // Undoes the canvas switch the Room getter makes, so other views get the overlay canvas back.
     Canvas canvas = gameObject.GetComponentInParent<Canvas>() ;
     if(canvas != null && canvas.renderMode == RenderMode.ScreenSpaceCamera)
     {
         canvas.renderMode = RenderMode.ScreenSpaceOverlay ;
     }
     UnRegisterListeners() ;
 }

 private void OnRoomMatchUpdate(RoomPhotoMatcher.RoomMatchStatus result, RoomPhotoMatcher matcher)
 {
 }

 /// <summary>
 /// True while AnimateDisplay is stepping through the history. SelectProject ignores clicks until
 /// it clears.
 /// </summary>
 private bool waitingOnDisplay ;

 /// <summary>
 /// Plays the history from step 0. With five steps they appear at about 0.05, 0.40, 0.75, 1.10 and
 /// 1.45 seconds, and the flag clears after the last one.
 /// </summary>
 private void DisplayAllSteps()
 {
     waitingOnDisplay = true ;
     historyIndex = 0 ;
     LeanTween.delayedCall(0.05f, AnimateDisplay) ;
 }

 private float secsPerFrameForDisplay = 0.35f ;

 private void AnimateDisplay()
 {
     Display() ;
     if(historyIndex == History.Count - 1)
     {
         waitingOnDisplay = false ;
         return ;
     }
     else
     {
         historyIndex++ ;
         LeanTween.delayedCall(secsPerFrameForDisplay, AnimateDisplay) ;
     }
 }

 /// <summary>
 /// Each call allocates a new ARGB32 texture sized to the Mat's columns and rows. Only ClearHistory
 /// frees these textures.
 /// </summary>
 private void AddToHistory(Mat state, string msg = "")
 {
     Texture2D tex = new Texture2D(state.cols(), state.rows(), TextureFormat.ARGB32, false) ;
     Utils.matToTexture2D(state, tex) ;
     HistoryStep step = new HistoryStep() ;
     step.Desc = msg ;
     step.Texture = tex ;
     History.Add(step) ;
 }

 private void ClearHistory()
 {
     foreach( HistoryStep step in History)
     {
         Destroy(step.Texture) ;
     }
     History.Clear() ;
 }

 List<ProjectSelectButton> ProjectSelectButtons
 {
     get
     {
         if(projectSelectButtons == null)
         {
             projectSelectButtons = new List<ProjectSelectButton>() ;
         }
         return projectSelectButtons ;
     }
 }
 private List<ProjectSelectButton> projectSelectButtons;

 /// <summary>
 /// Id of the selected project. ShowCutTester uses it to find the model again.
 /// </summary>
 private string projectId = string.Empty;

 private void LoadProjects()
 {
     Unload();
     // Projects are fetched in a coroutine, and buttons are added only when the callback delivers
     // the list.
     StartCoroutine(Singleton<ProjectEditor>.Instance.Projects.RetrieveProjects(projects =>
     {
         foreach (Project project in projects)
         {
             AddProjectButton(project);
         }
     }));
 }

 private void AddProjectButton(Project forProject)
 {
     // SetParent keeps the world transform by default, so scale, position and rotation are reset
     // afterwards to place the button neatly in the grid.
     GameObject selectButton = GameObject.Instantiate(ProjectSelectButtonPrefab);
     selectButton.transform.SetParent(ProjectButtonGrid.transform);

     ProjectSelectButton psb = selectButton.GetComponent<ProjectSelectButton>() ;

     // reset the p/r/s to identity
     selectButton.transform.localScale = Vector3.one;
     selectButton.transform.localPosition = Vector3.zero;
     selectButton.transform.localRotation = Quaternion.identity;

     psb.OnProjectSelected += SelectProject;
     psb.ProjectId = forProject.Id;
     psb.ShowControls = false;

     ProjectSelectButtons.Add(psb);
 }

 private void SelectProject(ProjectSelectButton source, string projectId)
 {
     // Clicks are ignored while the history animation is running.
     if(waitingOnDisplay)
     {
         return ;
     }
     this.projectId = projectId ;
     Project model = Singleton<ProjectEditor>.Instance.Projects.GetProject(this.projectId) ;
     // The camera settings are stored before the image arrives. Room reads them when
     // CreateRoomMatcher rebuilds it in the callback below.
     camFOV = model.DefaultView().CameraFov.Value ;
     camTransform = model.DefaultView().CameraTransform ;
     model.DefaultRoomImage(roomTexture =>
     {
         // The order matters. Setting SourceTexture drops the old overlay, ClearBoard rebuilds it
         // at the new size, and CreateRoomMatcher needs currentMat already filled. "Original" then
         // becomes step 0.
         SourceTexture = roomTexture ;
         if(currentMat != null)
         {
             currentMat.Dispose() ;
         }
         currentMat = new OpenCVForUnity.Mat(SourceTexture.height, SourceTexture.width, OpenCVForUnity.CvType.CV_8UC4) ;
         Utils.texture2DToMat(SourceTexture, currentMat) ;
         ClearHistory() ;
         ClearBoard() ;
         CreateRoomMatcher() ;
         AddToHistory(currentMat, "Original") ;
         Display() ;
     }) ;
 }


 public void UserTestQuad()
 {
     // Hides the room and opens the quad editor on the source image. The finished quad arrives in
     // OnQuadCompleted through the listener added in RegisterListeners.
     Room.gameObject.SetActive(false) ;
     QuadEditor.Reset(SourceTexture, 0.05f, 0.25f, null, 40, 150, 150) ;
     QuadEditor.gameObject.SetActive(true) ;
 }

 private void OnQuadCompleted(List<OpenCVForUnity.Point> quad, Vector2 topLeft, Vector2 imageDims)
 {
     QuadEditor.gameObject.SetActive(false) ;
     // The radius bounds are 5% and 25% of the image size. A 1024x576 image gives a minimum of
     // (51.2, 28.8) and a maximum of (256, 144).
     Vector2 minRad = new Vector2(0.05f * imageDims.x, 0.05f * imageDims.y) ;
     Vector2 maxRad = new Vector2(0.25f * imageDims.x, 0.25f * imageDims.y) ;
     QuadCategorizer qc = new QuadCategorizer(imageDims, topLeft, minRad, maxRad) ;
     List<ImageSeam> seams = qc.QuadToSeams(quad) ;
     SurfaceManager.SurfaceType s = qc.QuadSurface ;
     DbgOutput.text = "Quad: " + s.ToString() ;

     ClearBoard() ;
     DrawingBoard.setTo(Scalar.all(0)) ;
     foreach(ImageSeam seam in seams)
     {
         // Edge codes missing from debugColorMap are drawn in grey.
         Scalar color =  debugColorMap.ContainsKey(seam.Code) ? debugColorMap[seam.Code] : new Scalar(128.0,128.0,128.0,255.0) ;
         Imgproc.line(DrawingBoard, seam.Segment.Pt1, seam.Segment.Pt2, color, 3) ;
     }


     Utils.matToTexture2D(DrawingBoard, DrawingBoardTexture) ;
     OutputOverlay.texture = DrawingBoardTexture ;
     OutputOverlay.material.mainTexture = DrawingBoardTexture ;

     if(roomMatcher != null) {
       roomMatcher = null ;
     }

     // make a new ex nihilo category matcher
     CreateRoomMatcher() ;
     // The new matcher is given the surface and seams worked out from the drawn quad before
     // MATCH_ONLY runs.
     roomMatcher.TargetSurface = s ;
     roomMatcher.Seams = seams ;
     roomMatcher.ProcessRequest( RoomPhotoMatcher.MatchRequestType.MATCH_ONLY) ;

 }

 public void PaintTestQuad()
 {
     // Categorizes the inspector's TestQuad in board pixel coordinates, with the top-left corner
     // at zero, using the same 5% and 25% radius bounds as OnQuadCompleted.
     Vector2 imageDims = new Vector2(DrawingBoard.cols(), DrawingBoard.rows()) ;
     Vector2 minRad = new Vector2(0.05f * imageDims.x, 0.05f * imageDims.y) ;
     Vector2 maxRad = new Vector2(0.25f * imageDims.x, 0.25f * imageDims.y) ;
     QuadCategorizer qc = new QuadCategorizer(imageDims, Vector2.zero, minRad, maxRad) ;
     List<ImageSeam> seams = qc.QuadToSeams(TestQuad) ;
     ClearBoard() ;
     DrawingBoard.setTo(Scalar.all(0)) ;
     if(TestQuad.Count != 4)
     {
         Debug.Log("Cannot test quad without 4 points") ;
         return ;
     }

     for(int i = 0 ; i < 4 ; i ++)
     {
         OpenCVForUnity.Point spot = TestQuad[i] ;
         // The modulo closes the outline, so edge 3 runs from point 3 back to point 0. Each vertex
         // gets a filled red circle of radius 15, because thickness -1 means filled.
         OpenCVForUnity.Point end = TestQuad[(i+1)%4] ;
         Imgproc.line(DrawingBoard, spot, end, new Scalar(255.0,255.0,255.0,128.0), 5) ;
         Imgproc.circle(DrawingBoard, spot, 15, new Scalar(255.0,0.0,0.0,255.0), -1) ;
     }
     foreach(ImageSeam seam in seams)
     {
         Scalar color =  debugColorMap.ContainsKey(seam.Code) ? debugColorMap[seam.Code] : new Scalar(128.0,128.0,128.0,255.0) ;
         Imgproc.line(DrawingBoard, seam.Segment.Pt1, seam.Segment.Pt2, color, 3) ;
     }


     Utils.matToTexture2D(DrawingBoard, DrawingBoardTexture) ;
     OutputOverlay.texture = DrawingBoardTexture ;
     OutputOverlay.material.mainTexture = DrawingBoardTexture ;
 }

 private void PaintTest()
 {
     DrawingBoard.setTo(Scalar.all(0)) ;

     // Draws 200-pixel spokes from the board centre. Image y grows downward, so the 90-degree
     // spoke on a 1024x576 board runs from (512,288) to (512,488). The 0-degree target is
     // overwritten before it is drawn, and the 90-degree spoke is drawn twice, red over magenta.
     OpenCVForUnity.Point center = new OpenCVForUnity.Point(DrawingBoard.cols()/2f, DrawingBoard.rows()/2f) ;
     OpenCVForUnity.Point shift = new OpenCVForUnity.Point(Mathf.Cos(0)*200, Mathf.Sin(0)*200) ;

     OpenCVForUnity.Point target = center.plus(shift) ;

     shift = new OpenCVForUnity.Point(Mathf.Cos(3.1415927f/2f)*200, Mathf.Sin(3.1415927f/2f)*200) ;
     target = center.plus(shift) ;

     Imgproc.line(DrawingBoard, center, target, new Scalar(255.0,0,255.0,255.0), 3) ;
     Imgproc.line(DrawingBoard, center, target, new Scalar(255.0,0,0,255.0), 3) ;
     shift = new OpenCVForUnity.Point(Mathf.Cos(3.1415927f*0.25f)*200, Mathf.Sin(3.1415927f*0.25f)*200) ;
     target = center.plus(shift) ;
     Imgproc.line(DrawingBoard, center, target, new Scalar(255.0,255.0,255.0,255.0), 3) ;
     shift = new OpenCVForUnity.Point(Mathf.Cos(3.1415927f*-0.25f)*200, Mathf.Sin(3.1415927f*-0.25f)*200) ;
     target = center.plus(shift) ;
     Imgproc.line(DrawingBoard, center, target, new Scalar(0,0,0,255.0), 3) ;

     Utils.matToTexture2D(DrawingBoard, DrawingBoardTexture) ;
     OutputOverlay.texture = DrawingBoardTexture ;
     OutputOverlay.material.mainTexture = DrawingBoardTexture ;
 }

 /// <summary>
 /// Draws the matcher's Segments in grey at width 5, then its seams in their edge colours at width
 /// 3 on top. It does not clear the board first; DrawEdges does that.
 /// </summary>
 private void DrawMatcherSeams()
 {
     if(roomMatcher == null) {
         return ;
     }
     List<LineSegment> boundbox = roomMatcher.Segments ;
     if(boundbox != null)
     {
         Scalar grey = new Scalar(128.0,128.0,128.0,200.0) ;
         foreach(LineSegment ls in boundbox)
         {
             Imgproc.line(DrawingBoard, ls.Pt1, ls.Pt2, grey, 5) ;
         }
     }
     List<ImageSeam> seams = roomMatcher.Seams ;
     if(seams == null)
     {
         return ;
     }
     foreach(ImageSeam seam in seams)
     {
         Scalar color =  debugColorMap.ContainsKey(seam.Code) ? debugColorMap[seam.Code] : new Scalar(128.0,128.0,128.0,255.0) ;
         Imgproc.line(DrawingBoard, seam.Segment.Pt1, seam.Segment.Pt2, color, 3) ;
     }
 }

 private Dictionary<EdgeType.EdgeCode, Scalar> debugColorMap ;
 #endregion

 ///////////////////////////////////////////////////////////////////////////////
 void Start()
 {
     // Fixed colours for each edge code, used by every seam drawing.
     debugColorMap = new Dictionary<EdgeType.EdgeCode, Scalar>() ;
     debugColorMap.Add(EdgeType.EdgeCode.BackCeiling, new Scalar(255.0, 0.0,0.0,255.0)) ;
     debugColorMap.Add(EdgeType.EdgeCode.BackFloor, new Scalar(0.0,255.0,0.0,255.0)) ;
     debugColorMap.Add(EdgeType.EdgeCode.LeftBack, new Scalar(255.0,0.0,255.0,255.0)) ;
     debugColorMap.Add(EdgeType.EdgeCode.RightBack, new Scalar(255.0,255.0,0.0,255.0)) ;
     debugColorMap.Add(EdgeType.EdgeCode.LeftFloor, new Scalar(0.0,0.0,255.0,255.0)) ;
     debugColorMap.Add(EdgeType.EdgeCode.RightFloor, new Scalar(0.0,255.0,255.0,255.0)) ;
     debugColorMap.Add(EdgeType.EdgeCode.LeftCeiling, new Scalar(255.0,255.0,255.0,255.0)) ;
     debugColorMap.Add(EdgeType.EdgeCode.RightCeiling, new Scalar(0.0,0.0,0.0,255.0)) ;

     // Starts with the cutter and the quad editor hidden.
     HideCutTester() ;

     QuadEditor.gameObject.SetActive(false) ;
 }

 private bool registered ;

 private void RegisterListeners()
 {
     // The flag stops repeated OnEnable calls from adding duplicate handlers. Nothing is attached
     // when PinchPanel is null.
     if(!registered)
     {
         if(PinchPanel != null)
         {
             PinchPanel.gameObject.SetActive(true) ;
             PinchPanel.TransformStarted += PinchPanel_TransformStarted;
             PinchPanel.Transformed += PinchPanel_Transformed;
             PinchPanel.TransformCompleted += PinchPanel_TransformCompleted;
             QuadEditor.OnQuadCompleted += OnQuadCompleted ;
         }
         registered = true ;
     }
 }

 private void UnRegisterListeners()
 {
    if(registered)
    {
        if(PinchPanel != null)
        {
            PinchPanel.TransformStarted -= PinchPanel_TransformStarted;
            PinchPanel.Transformed -= PinchPanel_Transformed;
            PinchPanel.TransformCompleted -= PinchPanel_TransformCompleted;
            PinchPanel.gameObject.SetActive(false) ;
            QuadEditor.OnQuadCompleted -= OnQuadCompleted ;
        }
        registered = false ;
    }
 }


 /// <summary>
 /// NONE means no surface is being dragged. A one-finger touch start sets it and TransformCompleted
 /// resets it.
 /// </summary>
 private SurfaceManager.SurfaceType selectedSurface ;
 private void PinchPanel_Transformed(object sender, EventArgs e)
 {
     // One finger drags the selected surface by the gesture's position delta.
     if (TouchScript.TouchManager.Instance.NumberOfTouches == 1)
     {
         // pinching a surface to modify it
         if(selectedSurface != SurfaceManager.SurfaceType.NONE && room != null)
         {
             room.HandleSurfaceMoveRequest(selectedSurface, PinchPanel.DeltaPosition) ;
         }
     }
     else if (TouchScript.TouchManager.Instance.NumberOfTouches == 2)
     {
         // With two fingers, only the second touch's movement this frame is used. Mostly
         // horizontal motion yaws the camera by one fixed YawPerIterTest step in the direction of
         // x, so a delta of (5,-2) gives a positive step. Mostly vertical motion, such as (1,4),
         // leaves the angle at zero and nothing happens.
         Vector2 priorDelta = (TouchScript.TouchManager.Instance.ActiveTouches[1].Position - TouchScript.TouchManager.Instance.ActiveTouches[1].PreviousPosition) ;
         Vector3 angle = Vector3.zero ;
         if(Mathf.Abs(priorDelta.x) > Mathf.Abs(priorDelta.y))
         {
             float sgn = priorDelta.x > 0 ? Singleton<ProjectEditor>.Instance.YawPerIterTest : - Singleton<ProjectEditor>.Instance.YawPerIterTest ;
             angle = new Vector3(0,(sgn),0) ;
             AccumulateDebugInfo(sgn) ;
         }
         if(angle != Vector3.zero && room != null)
         {
           room.HandleRoomCameraOrientationChangeRequest(angle, true);
         }
     }
 }

 private void PinchPanel_TransformStarted(object sender, EventArgs e)
 {
     if (TouchScript.TouchManager.Instance.NumberOfTouches == 1)
     {
         if(room != null)
         {
             selectedSurface = room.HandleSelectSurfaceFromScreenPoint(PinchPanel.ScreenPosition, false);
         }
         if(roomMatcher == null)
         {
             CreateRoomMatcher() ;
         }
         // Clearing the proxy makes TestProxy rebuild it from the current room on its next use.
         testProxy = null ;
         Debug.Log(TestSegment.ToString() + " v  " + testProxySegment.ToString()) ;
     }
 }

 private void PinchPanel_TransformCompleted(object sender, EventArgs e)
 {
     selectedSurface = SurfaceManager.SurfaceType.NONE ;
     DisplayDebugInfo() ;
 }

 private RoomSeamProxy testProxy ;

 private RoomSeamProxy TestProxy
 {
     get
     {
        // The proxy is rebuilt when it is missing or when TestInput.Code has changed. It reads the
        // room field directly, so a room must already exist, and a code missing from the seam set
        // throws KeyNotFoundException.
        if(testProxy == null || TestInput.Code != testProxy.GetEdge().edgeType.Code)
        {
          Dictionary<EdgeType.EdgeCode, RoomSeamProxy> seams = room.CreateSeamsSet() ;
          testProxy = seams[TestInput.Code] ;
        }
        return testProxy ;
     }
 }

 private LineSegment testProxySegment = new LineSegment();

 private float lastResult ;


 private string debugInfo = string.Empty ;

 /// <summary>
 /// Runs on each yaw step. It projects the test proxy's edge into image space at currentMat's size,
 /// scores it against TestSegment, logs whether it moved closer than the last step, and draws both
 /// lines. lastResult starts at 0, so the first step never counts as better.
 /// </summary>
 private void AccumulateDebugInfo(float dir)
 {
     if(TestInput.Code == EdgeType.EdgeCode.Unknown)
     {
       return ;
     }
     TestProxy.EdgeToImageSpaceSegment(ref testProxySegment, new Vector2(currentMat.cols(), currentMat.rows())) ;
     float dist = AvgDistBtwn(testProxySegment, TestSegment) ;
     bool better = lastResult > dist ? true : false ;
     Debug.Log(dist.ToString() + " v " + lastResult.ToString() + " B: " + better.ToString()) ;
     debugInfo += dir.ToString() + ": " + dist.ToString() + " v " + lastResult.ToString() + " B: " + better.ToString() + " PS: " + (testProxySegment.Slope * Mathf.Rad2Deg).ToString() + " v TS: " + (TestSegment.Slope * Mathf.Rad2Deg).ToString() + ";\n";
     lastResult = dist ;

     DrawingBoard.setTo(Scalar.all(0)) ;
     Imgproc.line(DrawingBoard, TestSegment.Pt1, TestSegment.Pt2, new Scalar(255.0, 0, 255.0, 255.0), 3) ;
     Imgproc.line(DrawingBoard, testProxySegment.Pt1, testProxySegment.Pt2, new Scalar(255.0,255.0, 0.0,255.0), 6) ;

     Utils.matToTexture2D(DrawingBoard, DrawingBoardTexture) ;
     OutputOverlay.texture = DrawingBoardTexture ;
     OutputOverlay.material.mainTexture = DrawingBoardTexture ;
 }

 /// <summary>
 /// The mean distance between matching endpoints, so the result depends on endpoint order. For
 /// (0,0)-(10,0) against (0,3)-(10,4) it is (3+4)/2 = 3.5.
 /// </summary>
 private float AvgDistBtwn(LineSegment a, LineSegment b)
 {
     OpenCVForUnity.Point pt1a = a.Pt1 ;
     OpenCVForUnity.Point pt1b = b.Pt1 ;
     double deltaA = pt1a.minus(pt1b).magnitude() ;
     OpenCVForUnity.Point pt2a = a.Pt2 ;
     OpenCVForUnity.Point pt2b = b.Pt2 ;
     double deltaB = pt2a.minus(pt2b).magnitude() ;
     return (float)(deltaA + deltaB) * 0.5f ;
 }

 private float GetShortestDeltaBtwnSlopes(float s1, float s2)
 {
     // For slopes of the same sign, returns the difference of their sizes, e.g. 0.2 and 0.7 give
     // 0.5. For opposite signs, returns larger minus smaller, e.g. -0.3 and 0.5 give 0.8.
     if((s1 < 0 && s2 < 0) || (s1 >= 0 && s2 >= 0))
     {
         return Mathf.Abs(Mathf.Abs(s1)-Mathf.Abs(s2)) ;
     }
     if(s1 < s2)
     {
         return s2-s1 ;
     }
     return s1-s2 ;
 }

 private void DisplayDebugInfo()
 {
 }

 private void TestLinesAndSlope(LineSegment compareTo)
 {
     // Draws a 400-pixel line through the midpoint of compareTo, 200 each way, at TestLineOrient
     // degrees. It then logs the angle LineSegment.AngleBetween reports, converted to degrees.
     OpenCVForUnity.Point midpoint = new OpenCVForUnity.Point((compareTo.Pt2.x-compareTo.Pt1.x)*0.5+compareTo.Pt1.x, (compareTo.Pt2.y-compareTo.Pt1.y)*0.5+compareTo.Pt1.y) ;

     float rad = 200f ;
     OpenCVForUnity.Point testPt = new OpenCVForUnity.Point(Mathf.Cos(TestLineOrient*Mathf.PI/180.0f)*rad, Mathf.Sin(TestLineOrient*Mathf.PI/180.0f)*rad ) ;
     OpenCVForUnity.Point target = midpoint.plus(testPt) ;
     OpenCVForUnity.Point end = midpoint.minus(testPt) ;
     LineSegment testLs = new LineSegment(target, end, TestLineOrient.ToString()) ;

     DrawingBoard.setTo(Scalar.all(0)) ;
     Imgproc.line(DrawingBoard, compareTo.Pt1, compareTo.Pt2, Scalar.all(255), 6) ;
     Imgproc.line(DrawingBoard, testLs.Pt1, testLs.Pt2, new Scalar(255.0, 0, 0, 255.0), 2) ;
     float angle = LineSegment.AngleBetween(compareTo, testLs) ;
     float deg = angle * Mathf.Rad2Deg ;
     string msg = "Comparisons: \n" ;
     msg += "Line: " + testLs.Id + " Delta: "  + deg.ToString() + "(" + testLs.ToString() + " vs " + compareTo.ToString() + ")\n" ;
     Debug.Log(msg) ;

     Utils.matToTexture2D(DrawingBoard, DrawingBoardTexture) ;
     OutputOverlay.texture = DrawingBoardTexture ;
     OutputOverlay.material.mainTexture = DrawingBoardTexture ;
 }

 public ScreenTransformGesture PinchPanel;
 // fov is in degrees
 private float camFOV ;
 /// <summary>
 /// Taken from the project's default view in SelectProject, and applied to the room camera when
 /// Room is built.
 /// </summary>
 private TransformItem camTransform ;
}
