/*
 * Holds an OpenCV Mat that callers draw on, and copies it into a Texture2D shown by this object's
 * RawImage. The Mat and the texture are each created on first access, sized from
 * TextureSizeSource's texture, and both are released by Activate and Deactivate so the next access
 * rebuilds them at the current size. Present must be called after drawing for the changes to
 * appear.
 */
using UnityEngine;
using OpenCVForUnity;
using UnityEngine.UI;
using UnityEngine.Events;

using IO.Swagger.Model;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RawImage))]
public class DrawingSurface : MonoBehaviour
{
	public RawImage TextureSizeSource;

	protected RawImage image;

	protected Mat surface;
	protected Texture2D output;

	//Managing creation/destruction of associated components
	public void Activate()
	{
		gameObject.SetActive(true);

		// Releasing after activation makes the next Surface or Output access rebuild at the size
		// source's current dimensions.
		Cleanup();
	}

	public void Present()
	{
		Utils.matToTexture2D(Surface, Output);	

		Image.texture = Output;
		Image.material.mainTexture = Output;
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);

		Cleanup();
	}

	private void Cleanup()
	{
		if(surface != null)
		{
			surface.Dispose();
			surface = null;
		}

		if( output != null)
		{
			Destroy(output);
			output = null;
		}
	}

	public Mat Surface
	{
		get
		{
			if(surface == null)
			{
				Texture copyDimensionsSource = TextureSizeSource.texture;
				if(copyDimensionsSource == null)
				{
					Debug.LogWarning("Missing Sizer - cannot properly initialize surface! It is up to the client to make sure the size source exists/is initialized first");
					// Without a size source a 2x2 Mat is returned so callers still get an object;
					// this one skips the zero fill below.
					surface = new Mat(2, 2, CvType.CV_8UC4);

					return surface;
				}
				
				// Mat takes rows before columns, so height comes first here, while Texture2D below
				// takes width first.
				surface = new Mat(copyDimensionsSource.height, copyDimensionsSource.width, CvType.CV_8UC4);

				// Starts fully transparent: all four channels set to zero.
				surface.setTo(new Scalar(0));
			}

			return surface;
		}
	}

	protected Texture2D Output
	{
		get
		{
			if(output == null)
			{
				Texture copyDimensionsFrom = TextureSizeSource.texture;
				if(copyDimensionsFrom == null)
				{
					Debug.LogWarning("Missing Sizer - cannot properly initialize surface! It is up to the client to make sure the size source exists/is initialized first");
					output = new Texture2D(2, 2, TextureFormat.RGBA32, false);
					return output;
				}

				output = new Texture2D(copyDimensionsFrom.width, copyDimensionsFrom.height, TextureFormat.RGBA32, false);
			}

			return output;
		}
	}

	protected RawImage Image
	{
		get
		{
			if(image == null)
			{
				image = gameObject.GetComponent<RawImage>();
			}
			return image;
		}
	}
}
