using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an enlarged part of the painted image under the user's finger while drawing.
/// </summary>
public class MagnifyingGlass : MonoBehaviour
{
    public RawImage MagnifiedImage;
    public RawImage MagnifiedImage2;

    private RawImage source;
    private RawImage source2;

    public void Initialize(RawImage sourceImage, RawImage sourceImage2 = null)
    {
        source = sourceImage;
        source2 = sourceImage2;
        MagnifiedImage2.gameObject.SetActive(source2 != null);
    }

    /// <summary>
    /// Shows the region of the source around a point given in normalized UI coordinates, zoom being the visible fraction:
    /// the magnified images are scaled up by 1/zoom about that point, which stays at their place in the (masked) glass.
    /// </summary>
    public void Focus(Vector2 normalizedUIPoint, float zoom)
    {
        ShowMagnified(MagnifiedImage, source, normalizedUIPoint, zoom);
        if (source2 != null)
        {
            ShowMagnified(MagnifiedImage2, source2, normalizedUIPoint, zoom);
        }
        gameObject.SetActive(true);
    }

    private static void ShowMagnified(RawImage magnified, RawImage sourceImage, Vector2 normalizedUIPoint, float zoom)
    {
        magnified.texture = sourceImage.texture;
        magnified.rectTransform.pivot = normalizedUIPoint;
        magnified.rectTransform.localScale = new Vector3(1f / zoom, 1f / zoom, 1f);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Deinitialize()
    {
        source = null;
        source2 = null;
        MagnifiedImage.texture = null;
        MagnifiedImage2.texture = null;
        Hide();
    }
}
