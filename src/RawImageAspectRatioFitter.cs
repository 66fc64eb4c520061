using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Raw image aspect ratio fitter.
/// </summary>
[RequireComponent (typeof(RawImage))]
[RequireComponent (typeof(AspectRatioFitter))]

public class RawImageAspectRatioFitter : MonoBehaviour {

    /// <summary>
    /// Adjusts the aspect ratio.
    /// </summary>
    public void AdjustAspectRatio() 
    {

        // Zero-sized textures are skipped, leaving the previous aspect ratio in place rather than
        // dividing by zero.
        if (Image.texture != null &&
            !Mathf.Approximately(Image.texture.width, 0f) &&
            !Mathf.Approximately(Image.texture.height, 0f)
            ) 
        {
            // E.g. 1920 x 1080 gives 1.78.
            float aspect = (float)Image.texture.width / (float)Image.texture.height;

            AspectRatioFitter.aspectRatio = aspect;
        }
    }

    /// <summary>
    /// Gets the image.
    /// </summary>
    /// <value>The image.</value>
    RawImage Image { 
		get { 
			return gameObject.GetComponent<RawImage> ();
		} 
	}

    /// <summary>
    /// Sets the texture.
    /// </summary>
    /// <value>The texture.</value>
	public Texture2D texture { 
		set { 
			Image.texture = value;
            // Every assignment through this setter refits, so the fitter matches the new image.
            AdjustAspectRatio();
		} 
	}

    /// <summary>
    /// Gets the aspect ratio fitter.
    /// </summary>
    /// <value>The aspect ratio fitter.</value>
	AspectRatioFitter AspectRatioFitter { 
		get { 
			return gameObject.GetComponent<AspectRatioFitter> ();
		} 
	}
}
