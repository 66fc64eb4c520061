/*
 * Turns one-finger drags into screen-space deltas for subscribers; the gesture itself never
 * translates anything.
 */
using TouchScript.Gestures;
using TouchScript.Hit;
using TouchScript.Layers;
using UnityEngine;

[RequireComponent (typeof (SurfaceManager))]
public class SurfaceMoveGesture : TransformGesture {
	/// <summary>
	/// Returning zero cancels the gesture's own translation; only subscribers act on the delta.
	/// </summary>
	protected override Vector3 doOnePointTranslation(Vector2 oldScreenPos, Vector2 newScreenPos, ProjectionParams projectionParams) {
		Vector2 delta = newScreenPos - oldScreenPos;

		if (OnSurfaceMoveRequest != null) {
			OnSurfaceMoveRequest (delta);
		}
		return Vector3.zero;
	}
	
	public delegate void SurfaceMoverDelegate(Vector2 screenDelta);
	public SurfaceMoverDelegate OnSurfaceMoveRequest;
}
