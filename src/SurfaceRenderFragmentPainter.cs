/*
 * Holds three types used in surface painting. SurfacePaintingDebugger keeps a list of texture
 * snapshots, each labelled with a shared step counter. SurfaceRenderFragmentPainter owns the
 * surface objects of one painted region and renders their mask through RenderGenerator into its
 * ImageFragmentPainter. It also records snapshots that pair the current mask state with the
 * current surface treatment, so they can be restored later. YUVBasedStrokeFilter rejects stroke
 * points whose YUV value strays too far from a reference average.
 */
using OpenCVForUnity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Stratus.Utilities;

public class SurfacePaintingDebugger : Singleton<SurfacePaintingDebugger>
{
    [Serializable]
    public class PaintState
    {
        public Texture2D state;
        public string message;
        public PaintState(Texture2D s, string m = "")
        {
            // The prefix is the value of the static step, which all instances share, read at
            // construction.
            message = "(" + step + ") " + m;
            state = s;
        }

        public static int step = 0;
    }

    public List<PaintState> states;
    public List<PaintState> States
    {
        get
        {
            if (states == null)
            {
                states = new List<PaintState>();
            }
            return states;
        }
    }

    public void AddState(Mat m, string message = "")
    {
    }

    public void Clear()
    {
        foreach (PaintState ps in States)
        {
            Destroy(ps.state);
        }
        States.Clear();
    }
}

public class SurfaceRenderFragmentPainter : MonoBehaviour, StateSequenceManager<SurfaceRenderFragmentPainter.SurfaceRenderFragmentState>
{
    public class SurfaceRenderFragmentState
    {
        SurfaceRenderFragmentPainter fragmentPainter;
        LinkedListNode<MatState> fragmentMaskState;
        IO.Swagger.Model.SurfaceTreatmentApplication surfaceTreatmentApplicationForState;

        public SurfaceRenderFragmentState(SurfaceRenderFragmentPainter fragmentPainter)
        {
            FragmentPainter = fragmentPainter;
        }

        public SurfaceRenderFragmentPainter FragmentPainter
        {
            get { return fragmentPainter; }
            // Assigning the painter captures a snapshot: the ImageFragmentPainter's current
            // mask-state node and the painter's current treatment, which is the first surface's.
            // Reassigning it captures both again; the fields are never read live.
            set
            {
                fragmentPainter = value;
                fragmentMaskState = fragmentPainter.ImageFragmentPainter.CurrentState;
                surfaceTreatmentApplicationForState = fragmentPainter.SurfaceTreatmentApplication;
            }
        }

        public LinkedListNode<MatState> FragmentMaskState
        {
            get { return fragmentMaskState; }
        }

        public IO.Swagger.Model.SurfaceTreatmentApplication SurfaceTreatmentApplicationForState
        {
            get { return surfaceTreatmentApplicationForState; }
        }

        /// <summary>
        /// These delegating methods need the captured mask-state node to be non-null.
        /// </summary>
        public void Cleanup()
        {
            FragmentMaskState.Value.Cleanup();
        }

        public void CleanupMemory()
        {
            FragmentMaskState.Value.CleanupMemory();
        }

        public void SaveAndUnload()
        {
            FragmentMaskState.Value.SaveAndUnload();
        }

        public IEnumerator Load(Action loadComplete = null)
        {
            yield return FragmentMaskState.Value.Load(loadComplete);
        }
    }

    public Light BumpmapLight;

    public Material ObfuscationMaterial;
    protected SurfaceManager.SurfaceType roomSurfaceType;
    public SurfaceManager.SurfaceType RoomSurfaceType
    {
        get { return roomSurfaceType; }
        set
        {
            roomSurfaceType = value;
        }
    }

    List<SurfaceRepresentation> surfaceRepresentations;

    public ImageFragmentPainter ImageFragmentPainter;

    public List<SurfaceRepresentation> SurfaceRepresentations
    {
        get
        {
            if (surfaceRepresentations == null)
            {
                surfaceRepresentations = new List<SurfaceRepresentation>();
            }
            return surfaceRepresentations;
        }
    }

    /// <summary>
    /// Only the first representation is read, while the setter writes to every one.
    /// SetSurfaceTreatmentApplication ignores null, so assigning null leaves every surface
    /// unchanged.
    /// </summary>
    public IO.Swagger.Model.SurfaceTreatmentApplication SurfaceTreatmentApplication
    {
        get
        {
            if (SurfaceRepresentations.Count > 0)
            {
                return SurfaceRepresentations[0].Surface.SurfaceTreatmentApplication;
            }
            return null;
        }
        set
        {
            foreach (SurfaceRepresentation surfaceRepresentation in SurfaceRepresentations)
            {
                surfaceRepresentation.SetSurfaceTreatmentApplication(value);
            }
        }
    }

    /// <summary>
    /// Only the first surface's flag is consulted. A surface becomes dirty when a treatment is
    /// assigned and clean when a tiling pass completes with a callback.
    /// </summary>
    public bool HasDirtySurface
    {
        get
        {
            if (SurfaceRepresentations.Count > 0)
            {
                return SurfaceRepresentations[0].IsDirty;
            }
            return false;
        }
    }

    /// <summary>
    /// Surfaces lacking a model or a treatment are skipped, and duplicates are not removed.
    /// </summary>
    public List<IO.Swagger.Model.SurfaceTreatmentApplication> GetUsedVariations()
    {
        List<IO.Swagger.Model.SurfaceTreatmentApplication> usedVariations = new List<IO.Swagger.Model.SurfaceTreatmentApplication>();
        foreach (SurfaceRepresentation surfaceRepresentation in SurfaceRepresentations)
        {
            if (surfaceRepresentation.Surface != null && surfaceRepresentation.Surface.SurfaceTreatmentApplication != null)
            {
                usedVariations.Add(surfaceRepresentation.Surface.SurfaceTreatmentApplication);
            }
        }
        return usedVariations;
    }

    public void UnloadSurfaceTreatments()
    {
        foreach (SurfaceRepresentation surfaceRepresentation in SurfaceRepresentations)
        {
            surfaceRepresentation.UnloadSurfaceTreatment();
        }
    }

    public void Unload()
    {
        ImageFragmentPainter.Unload();

        foreach (SurfaceRepresentation surfaceRepresentation in SurfaceRepresentations)
        {
            surfaceRepresentation.Unload();
            Destroy(surfaceRepresentation);
        }

    }

    public IEnumerator GenerateMask(PaintingInputImage inputImage, Camera renderCamera, List<SurfaceRenderFragmentPainter> obfuscationPainters, Action maskMatGenerated = null)
    {
        var surfaceObjects = new List<GameObject>();
        foreach (SurfaceRepresentation surfaceRepresentation in SurfaceRepresentations)
        {
            surfaceRepresentation.ReapplySurfaceTransform();
            surfaceObjects.Add(surfaceRepresentation.SurfaceObject);
        }
        var obfuscationObjects = new List<GameObject>();
        foreach(SurfaceRenderFragmentPainter obfuscationPainter in obfuscationPainters)
        {
            foreach (SurfaceRepresentation surfaceRepresentation in obfuscationPainter.SurfaceRepresentations)
            {
                surfaceRepresentation.ReapplySurfaceTransform();
                obfuscationObjects.Add(surfaceRepresentation.SurfaceObject);
            }
        }
        // The mask is rendered at the input image's pixel size, so the mask Mat lines up with that
        // image.
        var textureSize = new Vector2(inputImage.Texture.width, inputImage.Texture.height);
        ImageFragmentPainter.InputImage = inputImage;

        yield return Singleton<RenderGenerator>.Instance.GenerateMaskInPlace(textureSize, surfaceObjects.ToArray(), obfuscationObjects.ToArray(), renderCamera, (maskMat, maskTexture2D) =>
        {
            ImageFragmentPainter.FragmentMask = maskMat;
            // Only the Mat is kept. If the render is skipped because the camera is null,
            // maskMatGenerated never runs.
            Destroy(maskTexture2D);
            if(maskMatGenerated != null)
            {
                maskMatGenerated();
            }
        }); ;
    }

    void UpdateMaskDebugOutput()
    {

    }

    #region StateSequenceManager
    private StateSequence<SurfaceRenderFragmentState> surfaceTreatmentSequence;

    private StateSequence<SurfaceRenderFragmentState> SurfaceRenderFragmentStateSequence
    {
        get
        {
            if (surfaceTreatmentSequence == null)
            {
                surfaceTreatmentSequence = new StateSequence<SurfaceRenderFragmentState>();
            }
            return surfaceTreatmentSequence;
        }
    }

    /// <summary>
    /// The sequence pointer and treatment switch at once. The mask restore is then awaited through
    /// the painter captured in the state.
    /// </summary>
    public IEnumerator RestoreState(LinkedListNode<SurfaceRenderFragmentState> state)
    {
        RestoreStateImmediate(state);

        yield return state.Value.FragmentPainter.ImageFragmentPainter.RestoreState(state.Value.FragmentMaskState);
    }

    void RestoreStateImmediate(LinkedListNode<SurfaceRenderFragmentState> state)
    {
        SurfaceRenderFragmentStateSequence.CurrentState = state;
        // Writes the stored treatment to every surface, which marks a surface dirty when both the
        // treatment and the surface model exist.
        SurfaceTreatmentApplication = state.Value.SurfaceTreatmentApplicationForState;
    }

    public void RemoveState(LinkedListNode<SurfaceRenderFragmentState> state)
    {
        SurfaceRenderFragmentStateSequence.Remove(state);
    }

    public void RecordState()
    {
        // The constructor snapshots the current mask node and treatment, so call this after the
        // change being recorded.
        SurfaceRenderFragmentState surfaceTreatementState = new SurfaceRenderFragmentState(this);

        LinkedListNode<SurfaceRenderFragmentState> newSurfaceTreatementState = new LinkedListNode<SurfaceRenderFragmentState>(surfaceTreatementState);
        SurfaceRenderFragmentStateSequence.Insert(newSurfaceTreatementState);
    }

    public LinkedListNode<SurfaceRenderFragmentState> CurrentState
    {
        get
        {
            return SurfaceRenderFragmentStateSequence.CurrentState;
        }
    }

    #endregion
}


public class YUVBasedStrokeFilter : StrokeFilter
{
    public double[] AverageYUVFilter;
    public Mat YUVMat;
    public FloodFillSettings FillSettings;

    /// <summary>
    /// An unconfigured filter, with any of the three settings missing, accepts every point. The
    /// point is read at row y and column x, truncated, and must lie inside YUVMat.
    /// </summary>
    public override bool ValidatePoint(Point pointToTest)
    {
        if(AverageYUVFilter == null || YUVMat == null || FillSettings == null)
        {
            return true;
        }

        double[] mat = YUVMat.get((int)pointToTest.y, (int)pointToTest.x);
        // Each of the three channels is compared with the average. A gap below the average is
        // limited by ValidationDeltaLow, and a gap at or above it by ValidationDeltaHigh. With
        // average Y 120, pixel Y 100 and a low delta of 15, the gap of 20 exceeds 15, so the point
        // is rejected.
        for (int idx = 0; idx < 3; ++idx)
        {
            double diff = (mat[idx] - AverageYUVFilter[idx]);
            if (diff < 0)
            {
                if (-diff > FillSettings.ValidationDeltaLow.val[idx])
                {
                    return false;
                }
            }
            else
            {
                if (diff > FillSettings.ValidationDeltaHigh.val[idx])
                {
                    return false;
                }
            }
        }
        return true;
    }
}
