/*
 * Filter panel tile with an image and a label. The setters do nothing when the image is unassigned
 * and log an error when the label is missing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class FilterPanelButton : MonoBehaviour
{
	public RawImage TextureImage;
	public Text Name;

	static TextInfo cultureInfo = null;
	/// <summary>
	/// Created on first use with en-US culture and cached for all instances.
	/// </summary>
	private static TextInfo CultureInfo
	{
		get
		{
			if (cultureInfo == null)
			{
				 cultureInfo = (new CultureInfo("en-US", false)).TextInfo;
			}
			return cultureInfo;
		}
	}

	public void SetImage(Texture newTexture)
	{
		if (TextureImage != null)
		{
			TextureImage.texture = newTexture;
		}
	}

	public void SetImageColor(Color color)
	{
		if (TextureImage != null)
		{
			TextureImage.color = color;
		}		
	}

	public void SetName(string text)
	{
		if (Name != null)
		{
            Name.text = text;
		}
		else
		{
			Debug.LogError("No Name on this FilterPanelButton" + name);
		}
	}
}
