/*
 * Turns one-finger drags into room rotation calls and reports to the rotator when the touches end.
 * It returns zero translation, so the gesture never moves its own transform.
 */
using System.Collections.Generic;
using UnityEngine;
using TouchScript;
using TouchScript.Gestures;
using TouchScript.Layers;

[RequireComponent(typeof(RotateWidgetManager))]
public class RotateRoomGesture : TransformGesture
{
	private IRoomRotatorDelegate rotator;
	public IRoomRotatorDelegate Rotator
	{
		get { return rotator; }
		set { rotator = value; }
	}

	protected override Vector3 doOnePointTranslation(Vector2 oldScreenPos, Vector2 newScreenPos, ProjectionParams projectionParams)
	{
		Vector2 delta = newScreenPos - oldScreenPos;
		// For example, a 50-pixel rightward drag gives 5.
		float adjusted = delta.x / 10.0f;
		if (Rotator != null)
		{
			Rotator.HandleRotateRoom(transform, adjusted, delta);
		}
		return Vector3.zero;
	}

	protected override void touchesEnded(IList<TouchPoint> touches)
	{
		base.touchesEnded(touches);
		if (Rotator != null)
		{
			Rotator.HandleRotationDone();
		}
	}
}
