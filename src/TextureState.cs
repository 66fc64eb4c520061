using UnityEngine;

/// <summary>
/// Holds a texture that can be written to a PNG named after its Id, dropped from memory, and loaded
/// back on demand.
/// </summary>
public class TextureState : ScriptableObject
{
    protected bool isLoading;
    protected bool isSaving;
    protected bool isSaved;
    protected bool isLoaded = true;

    private Texture2D texture;

    /// <summary>
    /// Gets or sets the stored texture.
    /// Set texture to null to clear data.
    /// </summary>
    public Texture2D Texture { 
        get { 
            return texture;
        }
        set { 
            // Replacing a texture destroys the old one and deletes its file, so the state never
            // keeps a stale saved copy.
            if (Texture != null)
            {
                CleanupMemory ();
                CleanupDisk ();
            }
            isSaving = false;
            isSaved = false;
            texture = value;

            // We just set it, so it's loaded.
            isLoaded = true;
        }
    }

	/// <summary>
	/// Load the texture, can be used to force it to make sure it's loaded.
	/// </summary>
    public System.Collections.IEnumerator Load (System.Action loadComplete = null) {
        // Waits for any save or load in progress so that two operations never overlap.
        while (isSaving || isLoading) {
            yield return null;
        }

        if (!isLoaded && isSaved) {
            isLoading = true;
            bool textureLoaded = false;
            TextureExtensions.LoadTexture(TextureFilename, loadedTexture =>
            {
                // Assigning through the setter clears isSaved, so the next SaveAndUnload writes
                // the file again.
                this.Texture = loadedTexture;
                textureLoaded = true;
            });

            // Polls once per frame; the coroutine only ends when the load callback fires.
            while (!textureLoaded)
            {
                yield return null;
            }

            isLoading = false;
            isLoaded = true;
        } 
        else if (!isLoaded && !isSaved) {
            Debug.LogError("Attempting to load a texture that hasn't been saved, and isn't loaded. This shouldn't happen.");
        }

        // Runs in every case, including the unsaved-and-unloaded error case.
        if (loadComplete != null)
        {
            loadComplete();
        }
    }

	/// <summary>
	/// Saves the state and unloads it from memory, but maintains state stored internally.
	/// Cannot be used to save a state loaded from disk.
	/// </summary>
    public void SaveAndUnload () {
        // We're already loaded and we need to keep it that way for dirty checking or 
        // for ending a query before first loaded.
        if (isLoaded && Texture == null) {
            isLoaded = true;
            return;
        }

        isSaving = true;
        if (Texture != null) {
            Texture.Save (TextureFilename);
        }
        isSaving = false;
        // Memory is freed only after the write returns. isLoaded becomes false, so Load will read
        // the file back.
        CleanupMemory ();
        isSaved = true;
    }

    public void Cleanup () {
        CleanupMemory ();
        CleanupDisk ();
        // Destroys this object as well, so the state must not be used afterwards.
        Destroy(this);
    }

	/// <summary>
	/// Unloads the data from memory, but does not delete the data.
	/// </summary>
    public void CleanupMemory () {
        if (Texture != null) {
            Destroy (Texture);
            texture = null;
        }
        isLoaded = false;
    }

    protected void CleanupDisk () {
        TextureExtensions.DeleteTexture (TextureFilename);
        isSaved = false;
    }

	/// <summary>
	/// Creates a new texture state that holds the texture, has no file on the disk, and is currently loaded in memory.
	/// </summary>
    public static TextureState Create (Texture2D texture)
    {
        TextureState state = TextureState.CreateInstance<TextureState> ();
        state.Texture = texture;
        return state;
    }
    private string id;

    private string TextureFilename {
        get {
            // Id is created on first use and then stays fixed, so saves and loads always use the
            // same file name.
            return "TextureState" + Id + ".png";
        }
    }

    public string Id {
        get {
            if (id == null) {
                id = ModelExtensions.NewGuid();
            }
            return id;
        }
    }
}
