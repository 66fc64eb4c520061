using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panning Full Screen Slideshow
/// A basic full screen slide show which pans images in a quick manner
/// Used as a backdrop for some projects
/// </summary>
[RequireComponent (typeof (RawImage))]
public class PanningFullScreenSlideshow : MonoBehaviour
{
	#region Public Parameters

	/// <summary>
	/// Array of images to cycle through
	/// </summary>
	public Texture2D[] Images;

	/// <summary>
	/// The preferred zoom factor - this is a percentage so 1.2 is 120 %
	/// </summary>
	public float PreferredZoom;

	/// <summary>
	/// The minimum random time to move to each new location
	/// </summary>
	public float MinRandTime;

	/// <summary>
	/// The maximum random time to move to each new location
	/// </summary>
	public float MaxRandTime;

	#endregion

	#region Private Members

	/// <summary>
	/// The RawImage to be animated
	/// Note that this is set to scale inside the parent
	/// </summary>
	private RawImage fullScreenImage;

	/// <summary>
	/// The current index of the array of images
	/// </summary>
	private int imageIndex = 0;

	/// <summary>
	/// Parent size, used to calculate how far we can extend
	/// </summary>
	private float parentSize;

	#endregion

	#region Properties

	/// <summary>
	/// Accessor to the raw image which must be attached to this 
	/// gameobject - is stacked up memoized to make the first encounter quicker.
	/// </summary>
	private RawImage FullScreenImage 
	{
		get
		{
			if (fullScreenImage == null)
			{
				fullScreenImage = GetComponent<RawImage>();
			}

			return fullScreenImage;
		}
	}

	#endregion

	#region Behaviours

	/// <summary>
	/// Raises the enable event.  Move to a new location and size when enabled
	/// </summary>
	void OnEnable()
	{
		RectTransform parentRectTransform = transform.parent as RectTransform;
		// The larger side is used so the square image still covers the parent along both axes.
		parentSize = Mathf.Max(parentRectTransform.rect.width, parentRectTransform.rect.height);

		MoveToNewDestination();
	}

	/// <summary>
	/// Raises the disable event.
	/// Remove the LeanTween entries when disabled
	/// </summary>
	void OnDisable()
	{
		RectTransform rectTransform = transform as RectTransform;
		// Stops pending tweens and their completion callback; OnEnable starts a fresh cycle.
		LeanTween.cancel(rectTransform);
	}

	/// <summary>
	/// Moves to new destination. Pick random values for zoom and offset then scale and
	/// move to new destination.  The rectTransform must be set to stretch in both directions
	/// and follow it's parent else there'll be errors. 
	/// </summary>
	private void MoveToNewDestination()
	{
		RectTransform rectTransform = transform as RectTransform;

		// Check if we initialised before the parent RectTransform
		// If so cancel LeanTween animation to prevent getting a 0 scale 
		// and then wait 0.1 seconds and try again
		if (Mathf.Approximately(parentSize, 0f))
		{
			RectTransform parentRectTransform = transform.parent as RectTransform;
			parentSize = Mathf.Max(parentRectTransform.rect.width, parentRectTransform.rect.height);

			// Both tween targets are cleared so only one retry chain runs.
			LeanTween.cancel(rectTransform);
			LeanTween.cancel(gameObject);
			LeanTween.delayedCall(gameObject, 0.1f, MoveToNewDestination);
			return;
		}

		// Within 20 % either side of PreferredZoom, e.g. 1.2 gives 0.96 to 1.44.
		float randomZoom = Random.Range(PreferredZoom * 0.8f, PreferredZoom * 1.2f);
		float zoomedSize = parentSize * randomZoom;
		// E.g. parent 1000 at zoom 1.2: size 1200, offset 100, so moves within ±100 keep the edges
		// covered.
		float offset = (zoomedSize - parentSize) / 2f;

		float randomX = Random.Range(-offset, offset);
		float randomY = Random.Range(-offset, offset);

		float randomTime = Random.Range(MinRandTime, MaxRandTime);

		LeanTween.size(rectTransform, new Vector2(zoomedSize, zoomedSize), randomTime).setEaseInOutQuad();
		// Only this tween carries the completion callback, so each cycle schedules exactly one
		// next move.
		LeanTween.move(rectTransform, new Vector3(randomX, randomY, 0), randomTime).setOnComplete(SwitchThenMove).setEaseInOutQuad();
	}

	/// <summary>
	/// Switchs to the next image then move to new destination.
	/// </summary>
	private void SwitchThenMove()
	{
		if (Images.Length > 0)
		{
			imageIndex++;
			// Wraps to the first image after the last.
			imageIndex = (imageIndex < Images.Length) ? imageIndex : 0;

			FullScreenImage.texture = Images[imageIndex];
		}

		MoveToNewDestination();
	}

	#endregion

}
