using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Destroy children on start.
/// </summary>
public class DestroyChildrenOnStart : MonoBehaviour
{
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		while (transform.childCount > 0)
		{
			Transform child = transform.GetChild(0);
			// Destroy is deferred, so unparenting is what lowers childCount and ends the loop.
			child.SetParent(null);
			Destroy(child.gameObject);
		}

	}
}
