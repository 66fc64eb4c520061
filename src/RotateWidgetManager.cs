/*
 * Empty component that RotateRoomGesture requires on its object.
 */
using UnityEngine;

public class RotateWidgetManager : MonoBehaviour {

	public RotateWidgetManager()
	{
	}
}
