/*
 * Holds one painting snapshot: the surface fragment state nodes, the selected painter and an
 * output texture state. Load, SaveAndUnload and CleanupMemory each pass through the fragment
 * states and the output texture; Load handles the fragments first, then the output texture, which
 * receives the completion callback. Cleanup releases everything and destroys this
 * ScriptableObject, and Create is the intended way to build one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PaintingState : ScriptableObject
{
    /// <summary>
    /// Holds linked-list nodes rather than plain values, so each entry stays tied to its place in
    /// the list it came from.
    /// </summary>
    List<System.Collections.Generic.LinkedListNode<SurfaceRenderFragmentPainter.SurfaceRenderFragmentState>> surfaceRenderFragmentStates;
    public SurfaceRenderFragmentPainter SelectedSurfaceRenderFragmentPainter;
    TextureState outputTextureState;

    public List<System.Collections.Generic.LinkedListNode<SurfaceRenderFragmentPainter.SurfaceRenderFragmentState>> SurfaceRenderFragmentStates
    {
        get
        {
            // Created on first access, so callers never get null.
            if (surfaceRenderFragmentStates == null)
            {
                surfaceRenderFragmentStates = new List<System.Collections.Generic.LinkedListNode<SurfaceRenderFragmentPainter.SurfaceRenderFragmentState>>();
            }
            return surfaceRenderFragmentStates;
        }
    }
    public Texture2D OutputTexture
    {
        get
        {
            // Needs the setter to have run first, as outputTextureState is only created there.
            return outputTextureState.Texture;
        }
        set
        {
            // The first assignment creates the state; later ones replace its texture in the same
            // state.
            if (outputTextureState == null)
            {
                outputTextureState = TextureState.Create(value);
            }
            else
            {
                outputTextureState.Texture = value;
            }
        }
    }

    public void AddSurfaceRenderFragmentState(System.Collections.Generic.LinkedListNode<SurfaceRenderFragmentPainter.SurfaceRenderFragmentState> maskState)
    {
        // Counts this painting state as one more holder of the fragment's mask before keeping the
        // node.
        maskState.Value.FragmentMaskState.Value.IncrementReference();
        SurfaceRenderFragmentStates.Add(maskState);
    }

    public IEnumerator Load(System.Action loadComplete=null)
    {
        foreach (var imageFragmentMaskState in SurfaceRenderFragmentStates)
        {
            // Each fragment's load is yielded in turn, so fragments load one after another inside
            // the coroutine.
            yield return imageFragmentMaskState.Value.Load();
        }

        // The callback goes only to the output texture, so it fires after the last step.
        yield return outputTextureState.Load(loadComplete);
    }

    public void SaveAndUnload()
    {
        outputTextureState.SaveAndUnload();

        foreach (var imageFragmentMaskState in SurfaceRenderFragmentStates)
        {
            imageFragmentMaskState.Value.SaveAndUnload();
        }
    }

    public void Cleanup()
    {
        if (outputTextureState != null)
        {
            outputTextureState.Cleanup();
        }

        // Always takes the front entry and removes it before cleaning it up, until the list is
        // empty.
        while (SurfaceRenderFragmentStates.Count > 0)
        {
            var imageFragmentMaskState = SurfaceRenderFragmentStates[0];
            SurfaceRenderFragmentStates.Remove(imageFragmentMaskState);
            imageFragmentMaskState.Value.Cleanup();
        }

        // Destroys this ScriptableObject itself, so it must not be used after Cleanup.
        Destroy(this);
    }

    public void CleanupMemory()
    {
        outputTextureState.CleanupMemory();
        foreach (var imageFragmentMaskState in SurfaceRenderFragmentStates)
        {
            imageFragmentMaskState.Value.CleanupMemory();
        }
    }

    public static PaintingState Create(SurfaceRenderFragmentPainter selectedSurfaceRenderFragmentPainter = null)
    {
        // ScriptableObjects are built with CreateInstance, not a constructor.
        PaintingState ps = PaintingState.CreateInstance<PaintingState>();
        ps.SelectedSurfaceRenderFragmentPainter = selectedSurfaceRenderFragmentPainter;
        return ps;
    }
}
