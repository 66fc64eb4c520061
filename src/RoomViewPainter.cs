/*
 * Drives the painting of a photographed room. ConstructRoom creates one surface object and one
 * SurfaceRenderFragmentPainter for each surface of the current project's default view, waits until
 * every fragment is ready, then generates masks and renders that the ImageCompositor turns into
 * the output image. Static events subscribed in OnEnable deliver strokes, polygon draws, point
 * taps and treatment changes, and each is routed to the painter whose area it hits, followed by a
 * re-render and, where asked for, an undo snapshot. Each snapshot is a PaintingState linked into
 * PaintingSequence, whose first node is the state StartPaintingSession records so that
 * RevertPaintingSession can return to it. Strokes accepted during a session are kept in a list
 * that SavePaintingSession writes into the project, and RepaintRoom replays the stored strokes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using OpenCVForUnity;
using IO.Swagger.Model;

/// <summary>
/// Unity adds an ImageCompositor and a PaintingInputImage when this component is added, so the
/// InputImage getter can rely on GetComponent finding one.
/// </summary>
[RequireComponent(typeof(ImageCompositor))]
[RequireComponent(typeof(PaintingInputImage))]
public class RoomViewPainter : MonoBehaviour, StateSequenceManager<PaintingState>
{
    #region Properties
    // Transforms

    // Input, i.e. Room Textures
    public Texture2D InputTexture 
    {
        get 
        {
            // Nothing is cached here: every read goes to the ProjectEditor singleton, so this
            // always returns the texture the editor holds at that moment.
            return ProjectEditor.Instance.InputTexture;
        }
    }
    /// <summary>
    /// ConstructRoom gives this camera the view's transform and field of view, and it is passed to
    /// mask and render generation; ApplyFilters looks for a colour-grading component on it.
    /// </summary>
    public Camera RenderCamera;
    public Material AllBlackMaterial;
    /// <summary>
    /// ConstructRoom indexes this array by surface order, so it needs at least as many lights as
    /// the view has surfaces, or an IndexOutOfRangeException stops construction.
    /// </summary>
    public Light[] BumpmappedSurfaceLights;

    private PaintingInputImage inputImage;
    public PaintingInputImage InputImage
    {
        get
        {
            // Looked up once and cached; RequireComponent keeps the component present on this
            // object.
            if (inputImage == null)
            {
                inputImage = GetComponent<PaintingInputImage>();
            }
            return inputImage;
        }
    }
    public Transform RoomPlaceholderParent;

    // Output
    public ImageCompositor Compositor;

    // Surfaces
    public GameObject SurfacePrefab;
    // Reference to FullImageSurfaceRenderer component

    private FullImageSurfaceRenderer fullImageSurfaceRenderer;
    public FullImageSurfaceRenderer FullImageSurfaceRenderer
    {
        get
        {
            if (fullImageSurfaceRenderer == null)
            {
                // On first access the renderer is added to this same game object and wired to the
                // input image and the all-black material, so any first read, even the one in
                // DestroyRoom, creates it.
                fullImageSurfaceRenderer = gameObject.AddComponent<FullImageSurfaceRenderer>();
                fullImageSurfaceRenderer.transform.SetParent(transform, false);
                fullImageSurfaceRenderer.transform.localScale = Vector3.one;
                fullImageSurfaceRenderer.transform.localPosition = Vector3.zero;
                fullImageSurfaceRenderer.transform.localRotation = Quaternion.identity;
                fullImageSurfaceRenderer.InputImage = InputImage;
                fullImageSurfaceRenderer.ColoredMaskMaterial = AllBlackMaterial;
            }
            return fullImageSurfaceRenderer;
        }
    }

    /// <summary>
    /// HandleStroke invokes this static delegate, when anything is subscribed, before every stroke
    /// is applied.
    /// </summary>
    public static SequenceHelpAffirmation OnSequenceTileHelpAffirmation;

    private StateSequence<PaintingState> paintingSequence;
    public StateSequence<PaintingState> PaintingSequence
    {
        get
        {
            if (paintingSequence == null)
            {
                // Created on first use; CleanupPaintingSessionData empties it but keeps the
                // instance.
                paintingSequence = new StateSequence<PaintingState>();
            }
            return paintingSequence;
        }
    }
    #endregion

    #region SessionTracking

    /// <summary>
    /// Strokes accepted during the current painting session, oldest first; HandleStroke's
    /// completion callback adds to it and SavePaintingSession copies it into the project.
    /// </summary>
    private List<PaintStroke> sessionPaintStrokes;
    public int SessionPaintStrokeCount
    {
        get
        {
            return SessionPaintStrokes.Count;
        }
    }
    /// <summary>
    /// Pops the newest session stroke and returns it, or returns null and changes nothing when the
    /// list is empty.
    /// </summary>
    public PaintStroke RemoveLastPaintStroke()
    {
        PaintStroke strokeToReturn=null;
        if (SessionPaintStrokeCount > 0)
        {
            int index = SessionPaintStrokes.Count-1;
            strokeToReturn = SessionPaintStrokes[index];
            SessionPaintStrokes.RemoveAt(index);
        }

        return strokeToReturn; 
    }

    private List<PaintStroke> SessionPaintStrokes
    {
        get
        {
            if (sessionPaintStrokes == null)
            {
                sessionPaintStrokes = new List<PaintStroke>();
            }

            return sessionPaintStrokes;
        }
    }

    // Need to record session changes:
    public void StartPaintingSession()
    {
        // Deselecting first lets the setter unload the old painter's derived masks before any
        // state is recorded.
        CurrentlySelectedSurfaceRenderFragmentPainter = null;
        // A non-empty sequence means an earlier session never ended, so its states are cleaned up
        // and the sequence cleared before the new first state is inserted.
        if (PaintingSequence.First != null)
        {
            Debug.Log("NOTE: RoomViewPainter.StartPaintingSession: Call to start a painting session while one is already in progress...");
            CleanupPaintingSessionData();
        }

        // Clear out record of all strokes for the session:
        SessionPaintStrokes.Clear();

        // Setup def state for beginning of the sequence:
        PaintingState initialState = PaintingState.Create();
        // The first state owns its own copy of the output image, or null when nothing is painted
        // yet; RestoreState treats null as an unpainted room and hides the output image.
        if (!ProjectEditor.Instance.OutputImageIsEmpty)
        {
            initialState.OutputTexture = Instantiate(ProjectEditor.Instance.OutputImage.texture as Texture2D);
        }
        else
        {
            initialState.OutputTexture = null;
        }

        // Give a copy of the state from all the current RenderFragmentPainters:
        foreach (SurfaceRenderFragmentPainter fragmentPainter in surfaceRenderFragmentPainters)
        {
            // RecordState refreshes each painter's CurrentState, so the snapshot holds the
            // surfaces exactly as they are at session start.
            fragmentPainter.RecordState();
            initialState.AddSurfaceRenderFragmentState(fragmentPainter.CurrentState);
        }

        // Inserted before SaveAndUnload, so the sequence's First node is this state;
        // RestoreStateAndCleanItUp loads it back before restoring.
        LinkedListNode<PaintingState> sequenceStart = new LinkedListNode<PaintingState>(initialState);
        PaintingSequence.Insert(sequenceStart);
        initialState.SaveAndUnload();
    }

    public void RevertPaintingSession()
    {
        // Reload from the file source
        ProjectEditor.Instance.Projects.CurrentProject = ProjectEditor.Instance.Projects.ReloadProject(ProjectEditor.Instance.Projects.CurrentProject.Id);
        SessionPaintStrokes.Clear();

        if (!ProjectEditor.Instance.OutputImageIsEmpty)
        {
            // The displayed output texture is destroyed here; RestoreState afterwards puts either
            // the clear texture or a new copy of the first state's texture in its place.
            Destroy(ProjectEditor.Instance.OutputImage.texture);
        }

        // Clear all surface treatments:
        foreach (SurfaceRenderFragmentPainter fragPainter in surfaceRenderFragmentPainters)
        {
            fragPainter.UnloadSurfaceTreatments();
        }
        CurrentlySelectedSurfaceRenderFragmentPainter = null;

        // Continues over later frames: the first recorded state is loaded, applied to every
        // painter and to the output image, and then cleaned up.
        StartCoroutine(RestoreStateAndCleanItUp(PaintingSequence.First));
    }

    public void SavePaintingSession()
    {
        // First add record of session strokes. 
        foreach (PaintStroke paintStroke in SessionPaintStrokes)
        {
            PaintStrokeItem paintStrokeItem = new PaintStrokeItem();
            paintStrokeItem.StrokeType = paintStroke.TypeOfStroke;
            paintStrokeItem.Points = new List<PointItem>();

            // Only ValidPoints are saved, so a reloaded stroke holds just those points.
            foreach (Point point in paintStroke.ValidPoints)
            {
                PointItem pointItem = new PointItem();
                pointItem.X = point.x;
                pointItem.Y = point.y;
                paintStrokeItem.Points.Add(pointItem);
            }

            // The view's stroke list is created on first use, and session strokes are appended
            // after any saved by earlier sessions; LoadRoomStrokes and RepaintRoom read them back
            // in this order.
            List<PaintStrokeItem> paintStrokes = ProjectEditor.Instance.Projects.CurrentProject.DefaultView().PaintStrokes;
            if (paintStrokes == null)
            {
                paintStrokes = new List<PaintStrokeItem>();
                ProjectEditor.Instance.Projects.CurrentProject.DefaultView().PaintStrokes = paintStrokes;
            }
            paintStrokes.Add(paintStrokeItem);
        }

        // For each surface representation, save any flood mask if it is different than the one initially loaded and release dervived masks:
        foreach (SurfaceRenderFragmentPainter srfPainter in surfaceRenderFragmentPainters)
        {
            // Each painter's flood mask is saved before its treatments are unloaded, since
            // unloading comes after the save.
            srfPainter.ImageFragmentPainter.SaveFloodFillMask();
            srfPainter.UnloadSurfaceTreatments();
        }
        CurrentlySelectedSurfaceRenderFragmentPainter = null;

        // Saving the output image before the cleanup keeps it in the project; the sequence's
        // states are then cleaned up and cleared.
        SaveOutputTexture();

        CleanupPaintingSessionData();

    }

    /// <summary>
    /// Ends a session without writing anything to the project: the recorded states and the stroke
    /// list are both dropped.
    /// </summary>
    public void ClearPaintingSession()
    {
        CleanupPaintingSessionData();
        SessionPaintStrokes.Clear();
    }


    public void SaveOutputTexture()
    {
        SaveOutputTexture(ProjectEditor.Instance.Projects.CurrentProject);
    }

    public void SaveOutputTexture(Project projectToSave)
    {
        // Nothing is written while no output image has been rendered, so an unpainted room never
        // gets an output entry.
        if (!ProjectEditor.Instance.OutputImageIsEmpty)
        {
            ImageItem outputImageItem = projectToSave.DefaultView().OutputImage;
            if (outputImageItem == null)
            {
                // The first save for a view creates the image item and its image and thumbnail
                // file items, each with a new id; later saves reuse that item.
                outputImageItem = new ImageItem
                {
                    Id = ModelExtensions.NewGuid(),
                    Image = new FileItem
                    {
                        Id = ModelExtensions.NewGuid(),
                        Url = "http://foo.com/image.png",
                        Type = "image/png",
                    },
                    Thumbnail = new FileItem
                    {
                        Id = ModelExtensions.NewGuid(),
                        Url = "http://foo.com/thumb.png",
                        Type = "image/png"
                    }
                };
                projectToSave.DefaultView().OutputImage = outputImageItem;
            }
            // Writes the texture currently shown as the output image, whichever call produced it.
            outputImageItem.SaveImageTexture(ProjectEditor.Instance.OutputImage.texture as Texture2D);
        }
    }

    public void RecordSessionStroke(PaintStroke paintStroke)
    {
        SessionPaintStrokes.Add(paintStroke);
    }



    #endregion

    /// <summary>
    /// One painter per surface, in the same order as the view's surfaces; filled by ConstructRoom
    /// and emptied by DestroyRoom.
    /// </summary>
    List<SurfaceRenderFragmentPainter> surfaceRenderFragmentPainters;
    protected List<SurfaceRenderFragmentPainter> SurfaceRenderFragmentPainters
    {
        get
        {
            if (surfaceRenderFragmentPainters == null)
            {
                surfaceRenderFragmentPainters = new List<SurfaceRenderFragmentPainter>();
            }
            return surfaceRenderFragmentPainters;
        }
    }

    protected SurfaceRenderFragmentPainter currentlySelectedSurfaceRenderFragmentPainter;
    public SurfaceRenderFragmentPainter CurrentlySelectedSurfaceRenderFragmentPainter
    {
        get { return currentlySelectedSurfaceRenderFragmentPainter; }
        set
        {
            // Switching to a different painter, including to null, unloads the previous painter's
            // derived masks; assigning the same painter again keeps them.
            if ((currentlySelectedSurfaceRenderFragmentPainter != null) && (currentlySelectedSurfaceRenderFragmentPainter != value))
            {
                Mat.PrintRemainingMats("Before Switch: ");
                currentlySelectedSurfaceRenderFragmentPainter.ImageFragmentPainter.UnloadDerivedMasks();
                Mat.PrintRemainingMats("After Switch: ");
            }
            currentlySelectedSurfaceRenderFragmentPainter = value;
            // The editor's selected treatment is changed only when the new painter already has
            // one; selecting an untreated surface or deselecting leaves it as it was.
            if ((currentlySelectedSurfaceRenderFragmentPainter != null) && (currentlySelectedSurfaceRenderFragmentPainter.SurfaceTreatmentApplication != null))
            {
                ProjectEditor.Instance.CurrentlySelectedSurfaceTreatmentApplication = currentlySelectedSurfaceRenderFragmentPainter.SurfaceTreatmentApplication;
            }
            // Runs on every assignment, so the selection UI follows even a repeated or null
            // selection.
            UpdateSelectionFeedback();
        }
    }

    /// <summary>
    /// Releases everything the last ConstructRoom built, so building again starts with no painters,
    /// no output texture and a reset compositor.
    /// </summary>
    public void DestroyRoom()
    {
        //start with a clean slate
        Mat.PrintRemainingMats("Destroy room start");
        Compositor.Reset();
        InputImage.Unload();

        // Deselecting comes before the painters are unloaded, so the setter unloads derived masks
        // on a painter that still exists.
        CurrentlySelectedSurfaceRenderFragmentPainter = null;
        foreach (SurfaceRenderFragmentPainter surfacePainter in SurfaceRenderFragmentPainters)
        {
            surfacePainter.Unload();
            // Each painter is unloaded, then its surface game object is destroyed; the list is
            // cleared only after the loop.
            UnityEngine.GameObject.Destroy(surfacePainter.gameObject);
        }
        SurfaceRenderFragmentPainters.Clear();

        UnloadUnusedPatterns();

		if (!ProjectEditor.Instance.OutputImageIsEmpty)
		{
            UnityEngine.GameObject.Destroy(ProjectEditor.Instance.OutputImage.texture);
            // The clear texture is put in place right after the destroy so the output image never
            // keeps a destroyed texture.
            ProjectEditor.Instance.OutputImage.texture = ProjectEditor.Instance.DefaultClearTexture;
        }
        // Hide the final render image.
        ProjectEditor.Instance.OutputImage.gameObject.SetActive(false);  

        // This is the first use of the renderer property if nothing earlier touched it, so the
        // renderer is created and then unloaded.
        FullImageSurfaceRenderer.Unload();

        // Forces a managed collection so objects freed by the unloads above are reclaimed now,
        // before PrintRemainingMats reports what is still alive.
        GC.Collect();
        Mat.PrintRemainingMats("Destroy room done: ");
    }

    /// <summary>
    /// Deletes the cached flood fill for each surface of the project's default view; it works on
    /// project data only and needs no built room.
    /// </summary>
    public static void DeleteCachedMasks(Project project)
    {
        int index = 0;
        foreach (Surface surface in project.DefaultView().Surfaces)
        {
            index++;
            surface.DeleteFloodFillCache();
        }
    }

    /// <summary>
    /// A coroutine: callers must run it with StartCoroutine or yield on it, and the busy indicator
    /// stays up until the end.
    /// </summary>
    public IEnumerator ConstructRoom(Action roomConstructed = null)
    {
        // start with a clean slate
        Mat.PrintRemainingMats("Construct Start");
        ApplicationModel.Instance.ShowBusy();
        // Clears any previous room first, which also creates the full-image renderer if it does
        // not exist yet.
        DestroyRoom();

        RoomView room = ProjectEditor.Instance.Projects.CurrentProject.DefaultView();

        // viewer object settings
        if (room.RoomParentTransform != null)
        {
            // The parent transform is optional in the view data; without it the placeholder parent
            // keeps its current placement.
            room.RoomParentTransform.ApplyToTransform(RoomPlaceholderParent.transform);
        }

        // camera settings
        room.CameraTransform.ApplyToTransform(RenderCamera.transform);
        RenderCamera.fieldOfView = room.GetCameraFov();

        // output settings
        SetupAndApplyFilters();

        // iterate over surface data
        List<SurfaceRepresentation> roomSurfaceRepresentations = new List<SurfaceRepresentation>();

        int surfaceOrderNumber = 0;
        foreach (Surface surfaceDatum in room.Surfaces)
        {
            // One representation per surface, parented under RoomPlaceholderParent and scaled by
            // the view's cm-to-scene factor; the last argument is derived from the loop counter,
            // so it differs for each surface.
            SurfaceRepresentation surfaceRepresentation = SurfaceRepresentation.CreateInstance(surfaceDatum, SurfacePrefab, RoomPlaceholderParent, room.GetCmToSceneUnit(), surfaceOrderNumber + 16);

            SurfaceRenderFragmentPainter renderFragmentPainter = surfaceRepresentation.SurfaceObject.AddComponent<SurfaceRenderFragmentPainter>();
            renderFragmentPainter.SurfaceRepresentations.Add(surfaceRepresentation);
            // Matched by position against the shared room's surfaces; NONE when there is no shared
            // room or no surface close enough.
            renderFragmentPainter.RoomSurfaceType = FindSurfaceTypeForSurfaceRepresentation(surfaceRepresentation.SurfaceObject);

            roomSurfaceRepresentations.Add(surfaceRepresentation);

            // Setup painting support for this surface fragment:
            renderFragmentPainter.ImageFragmentPainter = ScriptableObject.CreateInstance<ImageFragmentPainter>();
            renderFragmentPainter.ImageFragmentPainter.FragmentSurface = surfaceDatum;

            // surface rep generation, for now
            renderFragmentPainter.BumpmapLight = BumpmappedSurfaceLights[surfaceOrderNumber];
            renderFragmentPainter.ObfuscationMaterial = AllBlackMaterial;

            SurfaceRenderFragmentPainters.Add(renderFragmentPainter);
            surfaceOrderNumber++;
        }

        // Polls once per frame until every fragment reports FragmentReady; the loop yields at
        // least one frame even when all are ready at once, or when the view has no surfaces.
        bool fragmentsReady = false;
        while (!fragmentsReady)
        {
            fragmentsReady = true;
            foreach (SurfaceRenderFragmentPainter fragmentPainter in SurfaceRenderFragmentPainters)
            {
                fragmentsReady = fragmentsReady && fragmentPainter.ImageFragmentPainter.FragmentReady;
            }
            yield return null;
        }

        // Masks come before renders; GenerateMasks also hands each painter the input image that
        // rendering relies on.
        yield return GenerateMasksAndRenders();

        // Create per-surface reflection probes:
        foreach (SurfaceRepresentation surfaceRepresentation in roomSurfaceRepresentations)
        {
            // Reflection probes are placed only after renders exist, each oriented from the render
            // camera's transform.
            surfaceRepresentation.PlaceReflectionProbe(RenderCamera.transform);
        }

        // Invoke the callback if we were given one:
        if (roomConstructed != null)
        {
            // The busy indicator is dismissed before the callback runs, on both branches.
            ApplicationModel.Instance.DismissBusy();
            roomConstructed();   
        }
        else
        {
            ApplicationModel.Instance.DismissBusy();
        }
        Mat.PrintRemainingMats("Construct Stop");
        // Runs after the callback, so patterns the callback still needed are released last.
        UnloadUnusedPatterns();
    }

    /// <summary>
    /// Picks the type of the shared-room surface whose position is nearest to surfaceObj, accepting
    /// only squared distances below 100, that is distances below 10 scene units.
    /// </summary>
    private SurfaceManager.SurfaceType FindSurfaceTypeForSurfaceRepresentation(GameObject surfaceObj)
    {
        // Avoid doing this lookup in the flood scene wher it's not relevant...
        if (ProjectEditor.Instance.SharedRoomInstance == null)
        {
            Debug.LogWarning("RoomViewPainter::FindSurfaceTypeForSurfaceRepresentation - cannot find type for surface since there is no shared room");
            return SurfaceManager.SurfaceType.NONE;
        }

        // This MaxPosDiff was originally just float.MaxValue
        // Then I made it 10 but found some cases where some types were not "found".
        // I think it is a tolerance and could probably be smaller...
        const float MaxPosDiff = 100;

        float minDiff = float.MaxValue;
        SurfaceManager.SurfaceType type = SurfaceManager.SurfaceType.NONE;

        foreach (var kv in ProjectEditor.Instance.SharedRoomInstance.Surfaces)
        {
            // Example: offsets of (3,4,0) and (8,8,0) give squared distances 25 and 128; 25 passes
            // and becomes the new minimum, 128 fails the limit, so the first surface's type is
            // returned.
            float diff = (surfaceObj.transform.position - kv.Value.transform.position).sqrMagnitude;
            if ((diff < minDiff) && (diff < MaxPosDiff))
            {
                minDiff = diff;
                type = kv.Value.surfaceType;
            }
        }
        return type;
    }

    /// <summary>
    /// Rebuilds stored strokes and loads them into painters without re-rendering, undo records or
    /// session recording; does nothing when the view has no strokes.
    /// </summary>
    public void LoadRoomStrokes()
    {
        RoomView room = ProjectEditor.Instance.Projects.CurrentProject.DefaultView();

        if (room.PaintStrokes != null)
        {
            foreach (PaintStrokeItem paintStrokeItem in room.PaintStrokes)
            {
                List<Point> points = new List<Point>();
                foreach (PointItem pointItem in paintStrokeItem.Points)
                {
                    // X and Y are read with Value, so a stored point with a missing coordinate
                    // throws InvalidOperationException.
                    Point point = new Point(pointItem.X.Value, pointItem.Y.Value);
                    points.Add(point);
                }
                PaintStroke paintStroke = new PaintStroke(points, paintStrokeItem.StrokeType);

                // Every painter whose area the stroke applies to loads it, unlike ApplyStroke,
                // which stops at the first painter that handles it.
                LoadStroke(paintStroke);
            }
        }
    }

    /// <summary>
    /// Runs in one frame without yielding: one blended render for the whole image, blended colours
    /// pushed onto untreated surfaces, then only treated fragments are re-rendered from their
    /// existing flood masks.
    /// </summary>
    public void RerenderRoom()
    {
        ApplicationModel.Instance.ShowBusy("Repainting...", 0.0f);
        Compositor.Reset();

        FullImageSurfaceRenderer.GenerateBlendedRender(SurfaceRenderFragmentPainters);

        // Apply blended RGB values to any surface that does not have a treatment (ie.is grayed out):
        FullImageSurfaceRenderer.ApplyBlendedRGBToSurfacePainters(SurfaceRenderFragmentPainters);

        foreach (SurfaceRenderFragmentPainter srfPainter in SurfaceRenderFragmentPainters)
        {
            if (srfPainter.SurfaceTreatmentApplication != null)
            {
                // No need to regenerate the flood mask
                srfPainter.ImageFragmentPainter.ReRenderFragment();
            }
        }

        // The new output is saved to the project straight away, so a rerender is persisted without
        // SavePaintingSession.
        SaveOutputTexture();

        UnloadUnusedPatterns();

        ApplicationModel.Instance.DismissBusy();
    }

    /// <summary>
    /// Lets the treatment cache drop patterns no surface uses any more; called after each render
    /// path and after construction.
    /// </summary>
    protected void UnloadUnusedPatterns()
    {
        ProjectEditor.Instance.TreatmentApplicationCache.ClearUnused();
    }

    private Mat combinedFloodFillMask;
    /// <summary>
    /// Built on first access as a single-channel 8-bit all-zero image the size of the input RGB
    /// image; ReapportionFloodFillsForRoom disposes it and sets it to null so the next access
    /// rebuilds it.
    /// </summary>
    private Mat CombinedFloodFillMask
    {
        get
        {
            if (combinedFloodFillMask == null)
            {
                combinedFloodFillMask = Mat.zeros(InputImage.RGB.size(), CvType.CV_8UC1);
            }
            return combinedFloodFillMask;
        }
        set
        {
            combinedFloodFillMask = value;
        }
    }

    /// <summary>
    /// Gathers every painter's flood fill into one room-wide mask, each copied only inside its own
    /// fragment mask, so pixels outside all fragments stay 0.
    /// </summary>
    public void GenerateCombinedFloodFillMask()
    {
        CombinedFloodFillMask.setTo(Scalar.all(0));
        foreach (SurfaceRenderFragmentPainter srfPainter in SurfaceRenderFragmentPainters)
        {
            // copyTo with a mask writes only where FragmentMask is non-zero; where fragments
            // overlap, the painter later in the list wins.
            srfPainter.ImageFragmentPainter.FloodFillMask.copyTo(CombinedFloodFillMask, srfPainter.ImageFragmentPainter.FragmentMask);
            srfPainter.ImageFragmentPainter.UnloadDerivedMasks();
        }
    }

    public void ResegmentAndRenderRoom()
    {
        ReapportionFloodFillsForRoom();
        RerenderRoom();
    }

    /// <summary>
    /// The reverse of GenerateCombinedFloodFillMask: each painter's flood fill is zeroed and then
    /// refilled from the combined mask inside its own fragment mask.
    /// </summary>
    public void ReapportionFloodFillsForRoom()
    {
        foreach (SurfaceRenderFragmentPainter srfPainter in SurfaceRenderFragmentPainters)
        {
            // Zeroing first means pixels outside the fragment mask end up 0, not left over from
            // the old flood fill; without a prior GenerateCombinedFloodFillMask the combined mask
            // is all zeros and every flood fill is cleared.
            srfPainter.ImageFragmentPainter.FloodFillMask.setTo(Scalar.all(0));
            CombinedFloodFillMask.copyTo(srfPainter.ImageFragmentPainter.FloodFillMask, srfPainter.ImageFragmentPainter.FragmentMask);
        }
        // The combined mask is released after use and rebuilt empty on next access.
        CombinedFloodFillMask.Dispose();
        CombinedFloodFillMask = null;
    }

    /// <summary>
    /// Rebuilds the painted room from the project's stored strokes, replaying them in order; with
    /// no stored strokes it only dismisses the busy indicator and runs the callback.
    /// </summary>
    public IEnumerator RepaintRoom(Action onRepaintCompleted = null)
    {
        Mat.PrintRemainingMats("Repaint Start");
        ApplicationModel.Instance.ShowBusy("Repainting...", 0.0f);
        RoomView room = ProjectEditor.Instance.Projects.CurrentProject.DefaultView();

        if (room.PaintStrokes != null)
        {
            Compositor.Reset();
            FullImageSurfaceRenderer.GenerateBlendedRender(SurfaceRenderFragmentPainters);

            // Apply blended RGB values to any surface that does not have a treatment (ie.is grayed out):
            FullImageSurfaceRenderer.ApplyBlendedRGBToSurfacePainters(SurfaceRenderFragmentPainters);

            // Flood-fill caches are reset before replay so each stroke is applied again rather
            // than answered from a cached result.
            SurfaceRenderFragmentPainters.ForEach(srfPainter => srfPainter.ImageFragmentPainter.ResetFloodFillCache());
            // iterate over paint stroke data
            foreach (PaintStrokeItem paintStrokeItem in room.PaintStrokes)
            {
                List<Point> points = new List<Point>();
                foreach (PointItem pointItem in paintStrokeItem.Points)
                {
                    Point point = new Point(pointItem.X.Value, pointItem.Y.Value);
                    points.Add(point);
                }
                // Replay passes isUndoable false, so no undo entries are created and single-point
                // fills use the painter's own treatment; forceApply true applies that treatment
                // even when it equals the current one.
                PaintStroke paintStroke = new PaintStroke(points, paintStrokeItem.StrokeType);

                // Pass true for the forceApply parameter:
                yield return ApplyStroke(paintStroke, false, null, null, true);
            }
            ApplicationModel.Instance.DismissBusy();

            // After replay the output image and every painter's flood mask are saved, so the
            // repaint is persisted.
            SaveOutputTexture();

            foreach (SurfaceRenderFragmentPainter srfPainter in SurfaceRenderFragmentPainters)
            {
                if (srfPainter != null)
                {
                    srfPainter.ImageFragmentPainter.SaveFloodFillMask();
                }
            }

            UnloadUnusedPatterns();

            // Invoke the callback if we were given one:
            if (onRepaintCompleted != null)
            {
                onRepaintCompleted();
            }
            Mat.PrintRemainingMats("Repaint Done");
            GC.Collect();
            yield break;
        }
        // Reached only when the view has no stored strokes; no render or save happens on this
        // path.
        ApplicationModel.Instance.DismissBusy();

        // Invoke the callback if we were given one:
        if (onRepaintCompleted != null)
        {
            onRepaintCompleted();
        }
        GC.Collect();
        Mat.PrintRemainingMats("Repaint Done With None");
    }


    // This function is used to repaint stuff after a filter variable has changed
    // Required by the editor interface...
    public IEnumerator RepaintRoomAfterFilterEnum()
    {
        // Yielding version for callers that wait for the repaint; the void version below starts
        // the same work as a detached coroutine.
        yield return RepaintFragmentsAfterFilterUpdate(SurfaceRenderFragmentPainters);
    }

    // This function is used to repaint stuff after a filter variable has changed
    // It is separated from the co-routine version so we can call it as an IU callback
    public void RepaintRoomAfterFilterUpdate()
    {
        StartCoroutine(RepaintFragmentsAfterFilterUpdate(SurfaceRenderFragmentPainters));
    }

    public void SaveOutputTextureAfterFilterUpdate()
    {
        SaveOutputTexture();
    }

    /// <summary>
    /// Only treated fragments are repainted, one after another, each with a full render and no undo
    /// entry.
    /// </summary>
    private IEnumerator RepaintFragmentsAfterFilterUpdate(List<SurfaceRenderFragmentPainter> paintersToRepaint)
    {
        foreach (SurfaceRenderFragmentPainter fragmentPainter in paintersToRepaint)
        {
            if (fragmentPainter.SurfaceTreatmentApplication != null)
            {
                yield return RepaintFragment(fragmentPainter, false);
            }
        }
    }

    // Color grading, Saturation, Brightness filter...
    public void ApplyFilters(float brightness, float warmth, float shadows)
    {
        // Textbox-EditSelectedSurface-OutputBrightness
        UnityStandardAssets.CinematicEffects.TonemappingColorGrading ccg = RenderCamera.GetComponent<UnityStandardAssets.CinematicEffects.TonemappingColorGrading>();
        // Without the colour-grading component, brightness and warmth are ignored, while the
        // shadow settings below still apply.
        if (ccg != null)
        {
			// The settings are rebuilt from defaults on each call, so only brightness and
			// temperature shift differ from default; nothing from an earlier call carries over.
			colorGrading = UnityStandardAssets.CinematicEffects.TonemappingColorGrading.ColorGradingSettings.defaultSettings;
            colorGrading.basics.value = brightness;
            colorGrading.basics.temperatureShift = warmth;
			colorGrading.enabled = true;
            ccg.colorGrading = colorGrading;
        }
        InputImage.ShadowMixingContribution = shadows;
        // Only an exact 0 turns the source shadows off; any other value, negatives included, uses
        // the downsample-blur-upsample strategy.
        if (shadows == 0f)
        {
            InputImage.RenderStrategy = BlurStrategy.DontUseSourceAtAll;
        }
        else
        {
            InputImage.RenderStrategy = BlurStrategy.DownsampleBlurUpsample;
        }
    }


    /// <summary>
    /// Holds the settings last handed to the colour-grading component by ApplyFilters.
    /// </summary>
    private UnityStandardAssets.CinematicEffects.TonemappingColorGrading.ColorGradingSettings colorGrading;

    private void SetupAndApplyFilters()
    {
        RoomView room = ProjectEditor.Instance.Projects.CurrentProject.DefaultView();
        // A missing default view leaves the current filters unchanged.
        if (room == null)
        {
            return;
        }
        float brightness = room.GetBrightness();
        float warmth = room.GetWarmth();
        float shadows = room.GetShadows();
        ApplyFilters(brightness, warmth, shadows);
    }

    // Event actions and Callbacks...
    private void OnEnable()
    {
        // Static events outlive this object, so each subscription here is matched by an
        // unsubscription in OnDisable; removing either half would leave handlers running on a
        // disabled or destroyed painter.
        ImageCompositor.OnCompositeImageRendered += HandleCompositeImageRendered;
        DrawingboardComponent.OnStrokeAdded += HandleStroke;
        DrawingboardComponent.OnStrokeInProgress += HandleStrokeInProgress;
        DrawingboardComponent.OnPointSelected += HandleDrawingPointSelected;
        PolygonTool.OnPolygonClosed += HandlePolygonClosed;
        ProjectEditor.OnSelectedSurfaceTreatmentChanged += HandleSelectedSurfaceTreatmentChanged;
        UndoManager.OnUndoStacksChanged += HandleUndoRedoSurfaces;
        SurfaceTreatmentApplicationCache.OnRequestUsedProductSelections += HandleOnRequestUsedProductSelections;

        // Filters are reapplied on every enable from the current view's values.
        SetupAndApplyFilters();
    }

    private void OnDisable()
    {
        ImageCompositor.OnCompositeImageRendered -= HandleCompositeImageRendered;
        DrawingboardComponent.OnStrokeAdded -= HandleStroke;
        DrawingboardComponent.OnStrokeInProgress -= HandleStrokeInProgress;
        DrawingboardComponent.OnPointSelected -= HandleDrawingPointSelected;
        PolygonTool.OnPolygonClosed -= HandlePolygonClosed;
        ProjectEditor.OnSelectedSurfaceTreatmentChanged -= HandleSelectedSurfaceTreatmentChanged;
        UndoManager.OnUndoStacksChanged -= HandleUndoRedoSurfaces;
        SurfaceTreatmentApplicationCache.OnRequestUsedProductSelections -= HandleOnRequestUsedProductSelections;

    }
    /// <summary>
    /// Used during stroke replay: unlike HandleSelectedSurfaceTreatmentChanged it applies the
    /// treatment even when it is unchanged, logs no analytics event and creates no undo entry.
    /// </summary>
    private IEnumerator ForceReApplySelectedTreatment(SurfaceTreatmentApplication selectedTreatment)
    {
        if ((selectedTreatment != null) && (CurrentlySelectedSurfaceRenderFragmentPainter != null))
        {
            CurrentlySelectedSurfaceRenderFragmentPainter.SurfaceTreatmentApplication = selectedTreatment;
            ProjectEditor.Instance.CurrentlySelectedSurfaceTreatmentApplication = selectedTreatment;
            yield return RepaintFragment(CurrentlySelectedSurfaceRenderFragmentPainter, false);
        }
    }

    /// <summary>
    /// Applies a newly chosen treatment to the selected surface and repaints it with an undo entry;
    /// nothing happens with no selection or a null treatment.
    /// </summary>
    private void HandleSelectedSurfaceTreatmentChanged(SurfaceTreatmentApplication selectedTreatment)
    {
        if ((selectedTreatment != null) && (CurrentlySelectedSurfaceRenderFragmentPainter != null))
        {
            // Prevent the same weird infinite loop that happens when painting new strokes...
            if ((CurrentlySelectedSurfaceRenderFragmentPainter.SurfaceTreatmentApplication != null) &&
                                CurrentlySelectedSurfaceRenderFragmentPainter.SurfaceTreatmentApplication.Equals(selectedTreatment) &&
                                CurrentlySelectedSurfaceRenderFragmentPainter.SurfaceTreatmentApplication.TileRotation.GetValueOrDefault().Equals(selectedTreatment.TileRotation.GetValueOrDefault()))
            {
                // An identical treatment with the same rotation returns before any repaint or undo
                // record; GetValueOrDefault makes a missing rotation compare equal to the default
                // rotation.
                return;
            }

            // Capture a transaction for product selections
            // (Of the product has changed OR there is no treatment already)
            // NOTE: (Reapplications of the same rotation are okay to not record)
            if (((CurrentlySelectedSurfaceRenderFragmentPainter.SurfaceTreatmentApplication == null) ||
                (!CurrentlySelectedSurfaceRenderFragmentPainter.SurfaceTreatmentApplication.Product.Equals(selectedTreatment.Product))))
            {

                // The analytics event fires only when the surface had no treatment or the product
                // differs, so a rotation-only change is not counted.
                AnalyticsEngine.ProductEvent("Product Used", selectedTreatment.Product);
            }


            CurrentlySelectedSurfaceRenderFragmentPainter.SurfaceTreatmentApplication = selectedTreatment;
            ProjectEditor.Instance.CurrentlySelectedSurfaceTreatmentApplication = selectedTreatment;

            // Runs as a detached coroutine with createUndo left at true, so the repaint finishes
            // on later frames and then records an undo entry.
            StartCoroutine(RepaintFragment(CurrentlySelectedSurfaceRenderFragmentPainter));

        }
    }

    /// <summary>
    /// Repaints each fragment whose treatment the polygon changed, then finishes the undo record,
    /// so the output texture copied in PolyDrawCompleted already shows the new paint.
    /// </summary>
    private IEnumerator RepaintFragmentsAfterPolyDraw(List<SurfaceRenderFragmentPainter> affectedPainters, List<SurfaceRenderFragmentPainter> paintersToRepaint, PaintingStateChangeCommand polyDrawnCommand)
    {
        ApplicationModel.Instance.ShowBusy();
        foreach (SurfaceRenderFragmentPainter fragmentPainter in paintersToRepaint)
        {
            yield return RepaintFragment(fragmentPainter, false);
        }
        PolyDrawCompleted(affectedPainters, polyDrawnCommand);
        ApplicationModel.Instance.DismissBusy();
    }

    /// <summary>
    /// Selects the affected painter when exactly one was affected, otherwise clears the selection,
    /// then completes and pushes the polygon's undo command when there is one.
    /// </summary>
    private void PolyDrawCompleted(List<SurfaceRenderFragmentPainter> paintersAffected, PaintingStateChangeCommand polyDrawnCommand)
    {
        // Only change the current one if there was a single surface affected by the drawing...
        if (paintersAffected.Count == 1)
        {
            CurrentlySelectedSurfaceRenderFragmentPainter = paintersAffected[0];
        }
        else
        {
            CurrentlySelectedSurfaceRenderFragmentPainter = null;
        }



        // Give a copy of the state from all the current RenderFragmentPainters:
        foreach (SurfaceRenderFragmentPainter fragmentPainter in paintersAffected)
        {
            // Only the affected painters record a new state; the others contribute the
            // CurrentState they already hold.
            fragmentPainter.RecordState();
        }

        if (polyDrawnCommand != null)
        {
            // Update the cached SelectedSurfaceRenderFragmentPainter prior to pushing it onto the undo stack...
            polyDrawnCommand.State.Value.SelectedSurfaceRenderFragmentPainter = CurrentlySelectedSurfaceRenderFragmentPainter;

            polyDrawnCommand.State.Value.OutputTexture = Instantiate(ProjectEditor.Instance.OutputImage.texture as Texture2D);

            // The state node is inserted into the sequence before the painter states are added to
            // it and before the command is pushed.
            PaintingSequence.Insert(polyDrawnCommand.State);
            foreach (SurfaceRenderFragmentPainter sfp in surfaceRenderFragmentPainters)
            {
                polyDrawnCommand.State.Value.AddSurfaceRenderFragmentState(sfp.CurrentState);
            }

            ProjectEditor.Instance.UndoManager.PushUndoableCommand(polyDrawnCommand);
        }
    }


    /// <summary>
    /// Regenerates the full render, then re-renders only this fragment; with createUndo true the
    /// undo snapshot is taken after the re-render, so it holds the new output.
    /// </summary>
    private IEnumerator RepaintFragment(SurfaceRenderFragmentPainter surfaceFragmentPainter, bool createUndo = true)
    {
        ApplicationModel.Instance.ShowBusy();
        yield return GenerateRenders();
        surfaceFragmentPainter.ImageFragmentPainter.ReRenderFragment();

        if (createUndo)
        {
            CreateUndoForSurfaceTreatmentChange();
        }

        UnloadUnusedPatterns();

        ApplicationModel.Instance.DismissBusy();
    }

    /// <summary>
    /// Entry point for a finished stroke from the drawing board; the busy indicator raised here is
    /// dismissed by the completion callback handed to ApplyStroke.
    /// </summary>
    public void HandleStroke(PaintStroke stroke, SurfaceTreatmentApplication treatmentOverride = null)
    {
        Mat.PrintRemainingMats("Handle Stroke");
        if (OnSequenceTileHelpAffirmation != null)
        {
            OnSequenceTileHelpAffirmation(2);
        }
        ApplicationModel.Instance.ShowBusy();

        // The callback records the stroke only when a painter handled it through the paths that
        // pass that painter; a null argument means no session record.
        StartCoroutine(ApplyStroke(stroke, true, treatmentOverride, fragmentPainter =>
        {
            // Record this stroke into the session (so we can save it with the project)
            if (fragmentPainter != null)
            {
                RecordSessionStroke(stroke);
            }

            UnloadUnusedPatterns();

            ApplicationModel.Instance.DismissBusy();
            Mat.PrintRemainingMats("Handle Stroke Done");
        }));
    }

    /// <summary>
    /// Loads the stroke into each applicable painter without rendering, undo or selection changes.
    /// </summary>
    private void LoadStroke(PaintStroke stroke)
    {
        // iterate over SurfaceRenderFragmentPainters to handle the stroke's effect on their particular area.
        foreach (SurfaceRenderFragmentPainter fragmentPainter in SurfaceRenderFragmentPainters)
        {
            if (fragmentPainter.ImageFragmentPainter.StrokeIsApplicable(stroke))
            {
                fragmentPainter.ImageFragmentPainter.LoadStroke(stroke);
            }
        }
    }

    /// <summary>
    /// Finds the painter the stroke applies to and has it handle the stroke, rendering and
    /// recording undo as needed; painters with neither a treatment nor an override are skipped.
    /// </summary>
    private IEnumerator ApplyStroke(PaintStroke stroke, bool isUndoable, SurfaceTreatmentApplication treatmentOverride = null, Action<SurfaceRenderFragmentPainter> strokeApplied = null, bool forceApply = false)
    {
        // iterate over SurfaceRenderFragmentPainters to handle the stroke's effect on their particular area.
        foreach (SurfaceRenderFragmentPainter fragmentPainter in SurfaceRenderFragmentPainters)
        {


            if (fragmentPainter.ImageFragmentPainter.StrokeIsApplicable(stroke))
            {
                if ((treatmentOverride != null) || (fragmentPainter.SurfaceTreatmentApplication != null))
                {
                    // A single-point Add on a fragment that already has a mask is a tap that fills
                    // the surface with a treatment rather than a drawn stroke.
                    if ((stroke.TypeOfStroke == PaintStroke.StrokeType.Add) && (stroke.ValidPoints.Count < 2) && fragmentPainter.ImageFragmentPainter.HasMask())
                    {
                        if (isUndoable)
                        {
                            // Interactive taps fall back to the editor's selected treatment;
                            // replayed taps fall back to the surface's own treatment.
                            treatmentOverride = treatmentOverride != null ? treatmentOverride : ProjectEditor.Instance.CurrentlySelectedSurfaceTreatmentApplication;
                        }
                        else // when somebody *else* has done this and we're trying to run the proc that accounts for it...
                        {
                            treatmentOverride = treatmentOverride != null ? treatmentOverride : fragmentPainter.SurfaceTreatmentApplication;
                        }

                        // Selection moves to this painter before the treatment is applied, so the
                        // handlers below act on it.
                        CurrentlySelectedSurfaceRenderFragmentPainter = fragmentPainter;

                        // This branch does not leave the loop, so later applicable painters are
                        // still examined and the callback is finally invoked with null.
                        if (forceApply)
                        {
                            yield return ForceReApplySelectedTreatment(treatmentOverride);
                        }
                        else
                        {
                            HandleSelectedSurfaceTreatmentChanged(treatmentOverride);
                        }
                    }
                    else
                    {
                        // Entered when the surface is untreated, or the override differs from its
                        // treatment; in both cases treatmentOverride is non-null here because of
                        // the check above.
                        if (
                            (fragmentPainter.SurfaceTreatmentApplication == null)
                          ||
                           ((treatmentOverride != null) && (!fragmentPainter.SurfaceTreatmentApplication.Equals(treatmentOverride)))
                           )
                        {
                            if 	((fragmentPainter.SurfaceTreatmentApplication == null) ||
                                (!fragmentPainter.SurfaceTreatmentApplication.Product.Equals(treatmentOverride.Product)))
                            {
                                AnalyticsEngine.ProductEvent("Product Used", treatmentOverride.Product);
                            }
                            // Only Add strokes assign the treatment; another stroke type on this
                            // path still triggers the full render and stroke below.
                            if (stroke.TypeOfStroke == PaintStroke.StrokeType.Add)
                            {
                                fragmentPainter.SurfaceTreatmentApplication = treatmentOverride;
                            }
                            CurrentlySelectedSurfaceRenderFragmentPainter = fragmentPainter;
                            // The full render must exist before the stroke is applied to the new
                            // treatment; the coroutine handles undo and the callback, then this
                            // loop ends.
                            yield return RegenerateRenderAndApplyStroke(fragmentPainter, stroke, isUndoable, strokeApplied);
                            yield break;
                        }
                        // Same treatment: the stroke is applied straight away with no full render.
                        fragmentPainter.ImageFragmentPainter.HandleStroke(stroke);
                        if (isUndoable)
                        {
                            CurrentlySelectedSurfaceRenderFragmentPainter = fragmentPainter;

                            // The snapshot is taken after the stroke is handled and the selection
                            // is set, since CreateUndoForLastStroke records from the selected
                            // painter.
                            CreateUndoForLastStroke(true);
                        }
                        if (strokeApplied != null)
                        {
                            strokeApplied(fragmentPainter);
                        }
                        GC.Collect();
                        yield break;
                    }
                }
            }
        }
        // Reached when no painter ended the loop with a yield break; the callback gets null.
        if (strokeApplied != null)
        {
            strokeApplied(null);
        }
        GC.Collect();
        yield break;
    }

   

    /// <summary>
    /// Snapshot of the selected painter plus every painter's state, with a copy of the output
    /// texture, pushed as one undoable command; requires a selected painter when undo is allowed.
    /// </summary>
    private void CreateUndoForLastStroke(bool wasPaintStroke)
    {
        if (ApplicationConfig.AllowPaintingUndo())
        {
            PaintingState paintingSnapshot = PaintingState.Create(CurrentlySelectedSurfaceRenderFragmentPainter);
            paintingSnapshot.OutputTexture = Instantiate(ProjectEditor.Instance.OutputImage.texture as Texture2D);

            // Only the selected painter refreshes its CurrentState; the others are recorded as
            // they last recorded themselves.
            CurrentlySelectedSurfaceRenderFragmentPainter.RecordState();
            foreach (SurfaceRenderFragmentPainter sfp in SurfaceRenderFragmentPainters)
            {
                paintingSnapshot.AddSurfaceRenderFragmentState(sfp.CurrentState);
            }
            LinkedListNode<PaintingState> state = new LinkedListNode<PaintingState>(paintingSnapshot);

            // Push the state to the stack:
            PaintingStateChangeCommand command = PaintingStateChangeCommand.Create(state, this);
            command.WasPaintStroke = wasPaintStroke;

            PaintingSequence.Insert(state);
            ProjectEditor.Instance.UndoManager.PushUndoableCommand(command);
        }
        else
        {
            // With undo disabled the change still marks the project dirty, so it is not treated as
            // unchanged.
            ProjectEditor.Instance.UndoManager.DirtyButNotUndoable = true;
        }
    }

    /// <summary>
    /// Same snapshot as after a stroke, flagged as not a paint stroke.
    /// </summary>
    private void CreateUndoForSurfaceTreatmentChange()
    {
        CreateUndoForLastStroke(false);
    }

    /// <summary>
    /// Adds or removes a closed polygon on every surface mask it touches, repaints surfaces whose
    /// treatment it changed, and records one undo command for all affected surfaces.
    /// </summary>
    private void HandlePolygonClosed(List<Point> polyPoints, bool addToMask)
    {
        // First, make a list of MatOfPoint out of the polyPoints.
        MatOfPoint matOfPoint = new MatOfPoint(polyPoints.ToArray());
        // The polygon is wrapped as a one-element contour list for the painters' mask calls.
        List<MatOfPoint> strokeList = new List<MatOfPoint>();
        strokeList.Add(matOfPoint);

        int affectedPaintersCount = 0;
        PaintingStateChangeCommand polyChangeCommand = null;

        // Since the polygon draw can potentially affect multiple surfaces, we'll need to create a state to store
        // ALL the current (pre-poly) values, since there is no way of looking them up. Then, after the fact, for whichever
        // surfaces are actually affected by the draw, we'll make sure to call RecordState for them, and use that for
        // the second state.

        // XXX: THIS COULD BE A DOWNSIDE/PERFORMANCE BOTTLENECK SINCE IT HAPPENS EVERY POLY DRAW
        if (ApplicationConfig.AllowPaintingUndo())
        {
            // The command is created before the painters change, so one command can cover every
            // surface the polygon touches; it stays null when undo is disabled.
            PaintingState polyDrawState = PaintingState.Create();
            LinkedListNode<PaintingState> stateNode = new LinkedListNode<PaintingState>(polyDrawState);

            polyChangeCommand = PaintingStateChangeCommand.Create(stateNode, this);
            polyChangeCommand.WasPaintStroke = false;
        }

        // This list will track all the RenderFragmentPainters who actually painted it, to record their state.
        List<SurfaceRenderFragmentPainter> affectedPainters = new List<SurfaceRenderFragmentPainter>();
        List<SurfaceRenderFragmentPainter> needsRepaint = new List<SurfaceRenderFragmentPainter>();

        // iterate over SurfaceRenderFragmentPainters to try adding/subtracting the poly to their stencil masks.
        foreach (SurfaceRenderFragmentPainter fragmentPainter in SurfaceRenderFragmentPainters)
        {
            // If we are removing (subtracting) from an area that didn't have anything on it to begin with,
            // don't even bother doing it...
            if (fragmentPainter.SurfaceTreatmentApplication == null && !addToMask)
            {
                continue;
            }

            // The following function will return true if ANY points are added/subtracted from the fragmentPainter's mask.
            if (fragmentPainter.ImageFragmentPainter.ApplyPolyToMaskIfApplicable(strokeList, addToMask))
            {
                // Repaint only when a user draws a poly with a different product than the surface already has
                if ((fragmentPainter.SurfaceTreatmentApplication == null || 
                     !fragmentPainter.SurfaceTreatmentApplication.Equals(ProjectEditor.Instance.CurrentlySelectedSurfaceTreatmentApplication)
                    )
                    && addToMask
                   )
                {
                    // Only an adding polygon takes the editor's selected treatment, and only a
                    // surface whose treatment changes is queued for a repaint; removal never
                    // repaints.
                    fragmentPainter.SurfaceTreatmentApplication = ProjectEditor.Instance.CurrentlySelectedSurfaceTreatmentApplication;
                    needsRepaint.Add(fragmentPainter);
                }
                affectedPainters.Add(fragmentPainter);
                affectedPaintersCount++;
            }
        }

        // Three outcomes: masks changed with no repaint needed finish at once, any repaint defers
        // completion to a coroutine, and an untouched room discards the command.
        if (affectedPaintersCount > 0 && needsRepaint.Count == 0)
        {
            PolyDrawCompleted(affectedPainters, polyChangeCommand);
        }
        else if (needsRepaint.Count > 0)
        {
            // Repaint and undo completion run over later frames; affectedPainters also holds
            // painters that changed without needing a repaint.
            StartCoroutine(RepaintFragmentsAfterPolyDraw(affectedPainters, needsRepaint, polyChangeCommand));
        }
        else // None of the fragmentPainters actually registered the poly draw
        {
            // Make sure to destroy the assest we created (will also unsubsribe the OnUndoApplied callback):
            Destroy(polyChangeCommand);
        }
    }

    /// <summary>
    /// Replaces the selected surface's treatment with the library's null treatment and repaints
    /// with undo; no-op when nothing is selected or it already has the null treatment.
    /// </summary>
    public void ClearSelectedSurface()
    {
        if ((CurrentlySelectedSurfaceRenderFragmentPainter != null)
            && (CurrentlySelectedSurfaceRenderFragmentPainter.SurfaceTreatmentApplication != GenieDataLibrary.Instance.NullTreatmentApplication)
           )
        {
            CurrentlySelectedSurfaceRenderFragmentPainter.SurfaceTreatmentApplication = GenieDataLibrary.Instance.NullTreatmentApplication;

            StartCoroutine(RepaintFragment(CurrentlySelectedSurfaceRenderFragmentPainter));
        }
    }

    /// <summary>
    /// Selects the first painter whose flood fill contains the point, or clears the selection when
    /// none does.
    /// </summary>
    private void HandlePointSelected(Point point)
    {
        SurfaceRenderFragmentPainter newSelectedPainter = null;
        foreach (SurfaceRenderFragmentPainter fragmentPainter in SurfaceRenderFragmentPainters)
        {
            if (fragmentPainter.ImageFragmentPainter.PointIsApplicableToFloodFill(point))
            {
                newSelectedPainter = fragmentPainter;
                break;
            }
        }
        CurrentlySelectedSurfaceRenderFragmentPainter = newSelectedPainter;
    }

    /// <summary>
    /// Handles a single tap: only the first painter the tap applies to is considered, then the loop
    /// stops.
    /// </summary>
    private void HandleDrawingPointSelected(PaintStroke singlePointPaintStroke)
    {
        foreach (SurfaceRenderFragmentPainter fragmentPainter in SurfaceRenderFragmentPainters)
        {
            if (fragmentPainter.ImageFragmentPainter.StrokeIsApplicable(singlePointPaintStroke))
            {
                // Tapping another surface while one is selected only deselects; a second tap is
                // needed to act on the new surface.
                if ((CurrentlySelectedSurfaceRenderFragmentPainter != null) && (fragmentPainter != CurrentlySelectedSurfaceRenderFragmentPainter))
                {
                    // the point chosen may be in an unsegmented area (which yields a different fragment painter)
                    CurrentlySelectedSurfaceRenderFragmentPainter = null;
                }
                else if ((CurrentlySelectedSurfaceRenderFragmentPainter == null) && fragmentPainter.ImageFragmentPainter.PointIsApplicableToFloodFill(singlePointPaintStroke.AllPoints[0]) && (fragmentPainter.SurfaceTreatmentApplication != null) && (!GenieDataLibrary.IsNullTreatment(fragmentPainter.SurfaceTreatmentApplication.ProductAsSurfaceTreatment())))
                {
                    // There's no currently selected fragment and the new point intersects this one...
                    HandlePointSelected(singlePointPaintStroke.AllPoints[0]);
                }
                // this is looking weird. It ends badly if we select a untreated spot, then change the tile color
                // so it can be applied once, then apply it from cold on another...
                else if (fragmentPainter.SurfaceTreatmentApplication != null)
                {

                    // With this surface already selected, or an untreated or out-of-fill spot with
                    // no selection, the tap is applied as a stroke with the editor's selected
                    // treatment, going through the single-point fill path in ApplyStroke.
                    HandleStrokeInProgress(singlePointPaintStroke, ProjectEditor.Instance.CurrentlySelectedSurfaceTreatmentApplication);
                    HandleStroke(singlePointPaintStroke, ProjectEditor.Instance.CurrentlySelectedSurfaceTreatmentApplication);
                }
                break;
            }
        }
    }

    /// <summary>
    /// One full render is enough after undo or redo, so the scan stops at the first painter with a
    /// dirty surface; nothing is rendered when none is dirty.
    /// </summary>
    public void HandleUndoRedoSurfaces(int undoCount, int redoCount)
    {
        // Have to check and see if any of the fragment painters need to be redrawn...
        bool repaintNeeded = false;
        foreach (SurfaceRenderFragmentPainter fragmentPainter in SurfaceRenderFragmentPainters)
        {
            if (fragmentPainter.HasDirtySurface)
            {
                repaintNeeded = true;
                break;
            }
        }

        if (repaintNeeded == true)
        {
            StartCoroutine(UpdateFragmentsAfterUndoRedo());
        }

    }

    /// <summary>
    /// Regenerates the full render behind a busy indicator; fragments are not re-rendered one by
    /// one here.
    /// </summary>
    private IEnumerator UpdateFragmentsAfterUndoRedo()
    {
        ApplicationModel.Instance.ShowBusy();
        yield return GenerateRenders();
        ApplicationModel.Instance.DismissBusy();
    }
    /// <summary>
    /// Limits the drawing board to the area of the first painter the stroke applies to, so the
    /// stroke in progress stays inside that fragment.
    /// </summary>
    private void HandleStrokeInProgress(PaintStroke stroke, SurfaceTreatmentApplication overrideTreatment)
    {
        Profiler.Instance.LogMethodStart("");
        // clear existing preview
        ProjectEditor.Instance.DrawingBoard.PointEligibilityDelegate = null;
        // The previous filter and the selection highlight are cleared first, so a stroke that hits
        // no painter leaves no filter and the selection UI hidden.
        HighlightSurface(null);


        // iterate over SurfaceRenderFragmentPainters to handle the stroke's effect on their particular area.
        // NOTE this is a bit inefficient and needs to be changed if we change to a single source GenRender
        foreach (SurfaceRenderFragmentPainter fragmentPainter in SurfaceRenderFragmentPainters)
        {
            Profiler.Instance.LogMethodStart("StrokeIsApplicable");
            if (fragmentPainter.ImageFragmentPainter.StrokeIsApplicable(stroke))
            {
                // Each start logged for StrokeIsApplicable is closed once, either here before the
                // break or after the check below.
                Profiler.Instance.LogMethodEnd("StrokeIsApplicable");
                Profiler.Instance.LogMethodStart("PreviewStroke");
                FloodFillPointEligibilityDelegate filter = new FloodFillPointEligibilityDelegate();

                // The fragment mask decides which points are eligible for this stroke.
                filter.MaskMat = fragmentPainter.ImageFragmentPainter.FragmentMask;
                ProjectEditor.Instance.DrawingBoard.PointEligibilityDelegate = filter;

                break; // only a single fragmentPainter will make sense of a given stroke, so bail early.
            }
            Profiler.Instance.LogMethodEnd("StrokeIsApplicable");
        }

        Profiler.Instance.LogMethodEnd("");
    }

    /// <summary>
    /// The ImageFragmentPainter instances are ScriptableObjects made with CreateInstance and are
    /// not owned by any game object, so they are destroyed here together with the painter
    /// components.
    /// </summary>
    private void OnDestroy()
    {
        foreach (SurfaceRenderFragmentPainter fragmentPainter in SurfaceRenderFragmentPainters)
        {
            // seems to be necessary.
            Destroy(fragmentPainter.ImageFragmentPainter);
            Destroy(fragmentPainter);
        }
    }
    /// <summary>
    /// Masks must exist before renders, so the two steps run in this order.
    /// </summary>
    private IEnumerator GenerateMasksAndRenders()
    {
        yield return GenerateMasks();
        yield return GenerateRenders();
    }

    private IEnumerator GenerateMasks()
    {
        foreach (SurfaceRenderFragmentPainter fragmentPainter in SurfaceRenderFragmentPainters)
        {
            // Every painter gets the shared input image before masks are generated.
            fragmentPainter.ImageFragmentPainter.InputImage = InputImage;
        }

        yield return FullImageSurfaceRenderer.GenerateMasks(InputTexture, RenderCamera, SurfaceRenderFragmentPainters);
    }

    /// <summary>
    /// Renders the full image; when the reflection setting is off, the custom reflection and its
    /// intensity are cleared for the render and put back afterwards.
    /// </summary>
    private IEnumerator GenerateRenders()
    {
        Cubemap oldCubemap = RenderSettings.customReflection;
        float oldReflectionIntensity = RenderSettings.reflectionIntensity;
        if (!ProjectEditor.Instance.Settings.ReflectionSetting)
        {
            RenderSettings.customReflection = null;
            RenderSettings.reflectionIntensity = 0f;
        }
        yield return FullImageSurfaceRenderer.GenerateRender(InputTexture, RenderCamera, SurfaceRenderFragmentPainters);
        if (!ProjectEditor.Instance.Settings.ReflectionSetting)
        {
            RenderSettings.customReflection = oldCubemap;
            RenderSettings.reflectionIntensity = oldReflectionIntensity;
        }
    }
    /// <summary>
    /// Puts each new composite from the compositor on screen and releases the previous one.
    /// </summary>
    private void HandleCompositeImageRendered(Texture2D compositeImage)
    {
		// If we have a previous output image, clean it up so we don't have memory leaks
		if (!ProjectEditor.Instance.OutputImageIsEmpty && (ProjectEditor.Instance.OutputImage.texture != compositeImage))
		{
			// The old texture is destroyed only when it differs from the incoming one, so a
			// composite delivered twice is never destroyed while shown.
			Destroy(ProjectEditor.Instance.OutputImage.texture);
		}

		// Apply the new texture we just got from the Compositor...
		ProjectEditor.Instance.OutputImage.texture = compositeImage;

		// Finally, make sure the final texture render object is rendering...
		ProjectEditor.Instance.OutputImage.gameObject.SetActive(true);
        
        // Room objects refresh their reflections so they match the new composite.
        ProjectEditor.Instance.CurrentRoomObjectManager.RefreshReflections();
        GC.Collect();
    }

    /// <summary>
    /// Renders first so the stroke lands on a fresh render, then applies the stroke, optionally
    /// records undo and runs the callback with this painter, all inside one busy period.
    /// </summary>
    private IEnumerator RegenerateRenderAndApplyStroke(SurfaceRenderFragmentPainter surfaceFragmentPainter, PaintStroke stroke, bool isUndoable = false, Action<SurfaceRenderFragmentPainter> strokeApplied = null)
    {
        ApplicationModel.Instance.ShowBusy();

        yield return GenerateRenders();
        surfaceFragmentPainter.ImageFragmentPainter.HandleStroke(stroke, true);
        if (isUndoable)
        {
            CreateUndoForLastStroke(true);
        }
        if (strokeApplied != null)
        {
            strokeApplied(surfaceFragmentPainter);
        }
        ApplicationModel.Instance.DismissBusy();
    }

    public void UpdateSelectionFeedback()
    {
        HighlightSurface(CurrentlySelectedSurfaceRenderFragmentPainter);
    }

    /// <summary>
    /// Null hides the selection UI and reports NONE; otherwise the UI is shown with the painter's
    /// room surface type.
    /// </summary>
    private void HighlightSurface(SurfaceRenderFragmentPainter painter)
    {
        if (painter == null)
        {
            ProjectEditor.Instance.SelectedSurfaceUI.gameObject.SetActive(false);
            ProjectEditor.Instance.SelectedSurfaceUI.SelectedSurfaceChanged(SurfaceManager.SurfaceType.NONE);
        }
        else
        {
            ProjectEditor.Instance.SelectedSurfaceUI.gameObject.SetActive(true);
            ProjectEditor.Instance.SelectedSurfaceUI.SelectedSurfaceChanged(painter.RoomSurfaceType);
        }
    }

    /// <summary>
    /// Called by undo commands to drop their state from the sequence.
    /// </summary>
    public void RemoveState(LinkedListNode<PaintingState> state)
    {
        PaintingSequence.Remove(state);
    }

    /// <summary>
    /// Puts a recorded state back: the state itself, each painter's fragment state, the output
    /// image and the selection; a null node or value logs an error and changes nothing.
    /// </summary>
    public IEnumerator RestoreState(LinkedListNode<PaintingState> state)
    {
        if ((state == null) || (state.Value == null))
        {
            Debug.LogError("Cannot restore null state!");
            yield break;
        }

        // First Restore RoomState
        yield return state.Value.Load();

        // Then, restore the multiple SurfaceRenderFragment states, which includes their respective ImageFragmentPainter's state.
        foreach (LinkedListNode<SurfaceRenderFragmentPainter.SurfaceRenderFragmentState> fragState in state.Value.SurfaceRenderFragmentStates)
        {
            // Each fragment state carries the painter it belongs to, which restores itself,
            // including its ImageFragmentPainter's state.
            yield return fragState.Value.FragmentPainter.RestoreState(fragState);
        }

        if (!ProjectEditor.Instance.OutputImageIsEmpty)
        {
            Destroy(ProjectEditor.Instance.OutputImage.texture);
        }

        // An empty state is one where the surface is not painted...
        if (state.Value.OutputTexture == null)
        {
            ProjectEditor.Instance.OutputImage.texture = ProjectEditor.Instance.DefaultClearTexture;
            ProjectEditor.Instance.OutputImage.gameObject.SetActive(false);
            Compositor.OutputTexture = null;
        }
        else
        {
            // The screen gets its own copy, so destroying the displayed texture later leaves the
            // state's texture intact.
            Texture2D texture = Instantiate(state.Value.OutputTexture);
            ProjectEditor.Instance.OutputImage.texture = texture;
            ProjectEditor.Instance.OutputImage.gameObject.SetActive(true);

            // This is to keep the compositor from overwriting it if it repaints, or if one of it's parameters changes
            Compositor.OutputTexture = texture;

            ProjectEditor.Instance.CurrentRoomObjectManager.RefreshReflections();
        }

        // Restored through the setter, so the previous painter's derived masks are unloaded and
        // the editor's selected treatment follows.
        CurrentlySelectedSurfaceRenderFragmentPainter = state.Value.SelectedSurfaceRenderFragmentPainter;
        // Need to sync up the current color as well
        UpdateSelectionFeedback();
    }

    /// <summary>
    /// Cleans up every recorded state from first to last, then empties the sequence.
    /// </summary>
    void CleanupPaintingSessionData()
    {
        LinkedListNode<PaintingState> currState = PaintingSequence.First;
        while (currState != null)
        {
            currState.Value.Cleanup();
            currState = currState.Next;
        }
        PaintingSequence.Clear();
    }
    /// <summary>
    /// Restores the given state and then cleans up that state only; the rest of the sequence is
    /// left as it is.
    /// </summary>
    private IEnumerator RestoreStateAndCleanItUp(LinkedListNode<PaintingState> paintingState)
    {
        ApplicationModel.Instance.ShowBusy();
        yield return paintingState.Value.Load();
        yield return RestoreState(paintingState);
        paintingState.Value.Cleanup();
        ApplicationModel.Instance.DismissBusy();
    }

    /// <summary>
    /// True when any fragment of any recorded state in this session applies the product; the search
    /// stops at the first match.
    /// </summary>
    public bool CurrentEditSessionContainsProduct(Product product)
    {
        LinkedListNode<PaintingState> currState = PaintingSequence.First;
        while (currState != null)
        {
            foreach (LinkedListNode<SurfaceRenderFragmentPainter.SurfaceRenderFragmentState> fragState in currState.Value.SurfaceRenderFragmentStates)
            {
                SurfaceTreatmentApplication app = fragState.Value.SurfaceTreatmentApplicationForState;
                if (app != null) 
                {
                    if ((app != null) && (app.Product.Equals(product)))
                    {
                        return true;
                    }
                }
            }
            currState = currState.Next;
        }
        return false;
    }

    /// <summary>
    /// Appends each painter's used variations, cast to ProductSelection, to the caller's list;
    /// duplicates across painters are kept.
    /// </summary>
    void HandleOnRequestUsedProductSelections(List<ProductSelection> usedProductSelections)
    {
        foreach (SurfaceRenderFragmentPainter painter in SurfaceRenderFragmentPainters)
        {
            var variations = painter.GetUsedVariations();
            if (variations.Count > 0)
            {
                foreach (var variation in variations)
                {
                    usedProductSelections.Add((ProductSelection)variation);
                }
            }
        }
    }
}
