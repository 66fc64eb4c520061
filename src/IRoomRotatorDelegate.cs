using UnityEngine;

/// <summary>
/// Turns the room while the user rotates it with a gesture.
/// </summary>
public interface IRoomRotatorDelegate
{
    void HandleRotateRoom(Transform gestureTransform, float adjustedAngle, Vector2 delta);
    void HandleRotationDone();
}
