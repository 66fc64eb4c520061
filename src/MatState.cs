using OpenCVForUnity;
using UnityEngine;

/// <summary>
/// A copy of a mask Mat kept for undo, modelled on TextureState.
/// Several painting states can share one, so it is only cleaned up when the last of them lets go.
/// </summary>
public class MatState : ScriptableObject
{
    protected bool isLoading;
    protected bool isSaving;
    protected bool isSaved;
    protected bool isLoaded = true;

    private Mat mat;
    private int matType = CvType.CV_8UC1;
    private int references;

    public Mat MatForState
    {
        get
        {
            return mat;
        }
    }

    public void IncrementReference()
    {
        references++;
    }

    /// <summary>
    /// Load the mat, can be used to force it to make sure it's loaded.
    /// </summary>
    public System.Collections.IEnumerator Load(System.Action loadComplete = null)
    {
        while (isSaving || isLoading)
        {
            yield return null;
        }

        if (!isLoaded && isSaved)
        {
            isLoading = true;
            bool matLoaded = false;
            TextureExtensions.LoadTexture(MatFilename, loadedTexture =>
            {
                if (loadedTexture != null)
                {
                    mat = new Mat(loadedTexture.height, loadedTexture.width, matType);
                    Utils.texture2DToMat(loadedTexture, mat);
                    Destroy(loadedTexture);
                }
                matLoaded = true;
            });

            while (!matLoaded)
            {
                yield return null;
            }

            isLoading = false;
            isLoaded = true;
        }

        if (loadComplete != null)
        {
            loadComplete();
        }
    }

    /// <summary>
    /// Saves the state and unloads it from memory, but maintains state stored internally.
    /// </summary>
    public void SaveAndUnload()
    {
        if (mat == null)
        {
            return;
        }

        isSaving = true;
        mat.Save(MatFilename);
        isSaving = false;
        CleanupMemory();
        isSaved = true;
    }

    public void Cleanup()
    {
        references--;
        if (references > 0)
        {
            return;
        }

        CleanupMemory();
        if (isSaved)
        {
            TextureExtensions.DeleteTexture(MatFilename);
            isSaved = false;
        }
        Destroy(this);
    }

    /// <summary>
    /// Unloads the data from memory, but does not delete the data.
    /// </summary>
    public void CleanupMemory()
    {
        if (mat != null)
        {
            mat.Dispose();
            mat = null;
        }
        isLoaded = false;
    }

    /// <summary>
    /// Creates a new state holding a copy of the mat, loaded in memory.
    /// </summary>
    public static MatState Create(Mat m)
    {
        MatState state = MatState.CreateInstance<MatState>();
        if (m != null)
        {
            state.mat = m.clone();
            state.matType = m.type();
        }
        return state;
    }

    private string id;

    private string MatFilename
    {
        get
        {
            if (id == null)
            {
                id = ModelExtensions.NewGuid();
            }
            return "MatState" + id + ".png";
        }
    }
}
