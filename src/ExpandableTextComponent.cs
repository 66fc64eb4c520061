/*
 * Shows a text block held to a set height with a read-more button, and expands it on its own when
 * the text fits anyway. InitializePreferredSizing queues a check on the main thread with a 0.1
 * delay, comparing the text's preferred height with this element's preferred height minus the
 * other child layout elements; ReadMoreButtonPressed hides the button and drops both height
 * limits.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(LayoutElement))]
public class ExpandableTextComponent : MonoBehaviour 
{
	private LayoutElement myLayoutElement;
	private LayoutElement MyLayoutElement
	{
		get
		{
			if(myLayoutElement == null)
			{
				myLayoutElement = GetComponent<LayoutElement>();
				if(myLayoutElement == null)
				{
					myLayoutElement = this.gameObject.AddComponent<LayoutElement>();
				}
			}
			return myLayoutElement;
		}
	}

	public Text MainText;
	public Button ReadMoreButton;

	public void InitializePreferredSizing()
	{
		Loom.QueueOnMainThread(() =>
		{
			float layoutElementHeight = 0;
			LayoutElement readMoreLayoutElement = ReadMoreButton.GetComponent<LayoutElement>();
			// Only active children count, and the main text, this object and the read-more button
			// are left out.
			foreach (LayoutElement l in transform.GetComponentsInChildren<LayoutElement>(false))
			{
				if (l != MainText.GetComponent<LayoutElement>() && 
					l != MyLayoutElement &&
					l != readMoreLayoutElement)
				{
					layoutElementHeight += l.preferredHeight;
				}
			}

			bool fits = MainText.preferredHeight <= (MyLayoutElement.preferredHeight - layoutElementHeight);
			if (fits)
			{
				ReadMoreButtonPressed();
			}
		}, 0.1f);
	}

	public void ReadMoreButtonPressed()
	{
		ReadMoreButton.gameObject.SetActive(false);
		MyLayoutElement.enabled = false;
		MainText.GetComponent<LayoutElement>().enabled = false;
	}
}
