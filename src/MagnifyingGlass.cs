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
    /// Shows the region of the source around a point given in normalized UI coordinates, zoom being the visible fraction.
    /// </summary>
    public void Focus(Vector2 normalizedUIPoint, float zoom)
    {
        Rect region = new Rect(normalizedUIPoint.x - zoom / 2f, normalizedUIPoint.y - zoom / 2f, zoom, zoom);
        MagnifiedImage.texture = source.texture;
        MagnifiedImage.uvRect = region;
        if (source2 != null)
        {
            MagnifiedImage2.texture = source2.texture;
            MagnifiedImage2.uvRect = region;
        }
        gameObject.SetActive(true);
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
