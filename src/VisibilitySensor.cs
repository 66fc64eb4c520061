/*
 * Forwards Unity's visibility callbacks to one optional delegate as true or false, skipping it
 * when unset.
 */
using UnityEngine;

public class VisibilitySensor : MonoBehaviour {
	public delegate void VisibilityChangedHandler(bool isVisible);
	public VisibilityChangedHandler OnVisibilityChanged;

	void OnBecameInvisible() {
		if(OnVisibilityChanged != null) {
			OnVisibilityChanged(false);
		}
	}

	void OnBecameVisible() {
		if(OnVisibilityChanged != null) {
			OnVisibilityChanged(true);
		}
	}
}
