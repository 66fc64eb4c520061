/*
 * Sets the layout element's preferred height so the sprite's aspect ratio is kept at its preferred
 * width.
 */
using UnityEngine;
using UnityEngine.UI;

public class InspirationThumbnailSizer : MonoBehaviour {

    public LayoutElement layoutElement;
    public Image image;

    private void OnEnable()
    {
        if (layoutElement == null)
        {
            layoutElement = GetComponent<LayoutElement>();
        }
        if(image == null)
        {
            image = GetComponent<Image>();
        }

        // A width of 300 with an 800x600 texture gives 225.
        layoutElement.preferredHeight = layoutElement.preferredWidth * (((float)image.sprite.texture.height) / ((float)image.sprite.texture.width));
    }
	
}
