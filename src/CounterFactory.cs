/*
 * Creates a new counter in the scene and chooses where it starts. CreateNewCounterFromPrefab
 * instantiates the prefab under the given parent and sizes it in cm, either from the default
 * counter settings or by copying a source counter's size. It then passes that size to the counter
 * and applies the dimensions scale. Next GetPositionForNewCounter places it, and finally the
 * rotation, base state and base inset are applied. SetScale is called before ApplyDimensionsScale,
 * so it receives desiredSizeCm exactly as computed.
 */
using UnityEngine;
using IO.Swagger.Model;

public class CounterFactory : Singleton<CounterFactory>
{
    public float RequestedCmForInitialPlacement = 150f;

    /// <summary>
    /// Creates a new default counter prefab, places it in the scene and attaches the manipulator tools 
    /// to it for the user to use
    /// </summary>
    public Counter CreateNewCounterFromPrefab(GameObject counterPrefab,
        Transform counterParent,
        Camera countersCamera,
        GameObject counterPlane,
        Vector3 floorLocalPosition,
        RoomManager roomManager,
        Vector2 ScreenPoint = new Vector2(),
        bool atPosition = false,
        Counter sourceCounter = null)
    {
        GameObject counterGO = Instantiate(counterPrefab);
        Counter counter = counterGO.GetComponent<Counter>();

        // Parent it in the game tree
        counterGO.transform.SetParent(counterParent);

        // Set default size from the counter settings
        var settings = Singleton<ProjectEditor>.Instance.DefaultCounterSettings;
        var desiredSizeCm = new Vector3(settings.DefaultCounterWidth, settings.DefaultCounterThickness, settings.DefaultCounterDepth);
        // Multiplying the defaults by this ratio reproduces the source's size with its dimensions
        // scale removed. Example: a width of 180 against the 182.88 default gives a ratio of
        // 0.984, and the result is 180 again.
        if (sourceCounter != null)
        {
            // This takes into account room scale and counter scale
            var surfaceSize = sourceCounter.transform.localScale.RemoveDimensionsScale();
            var ratio = new Vector3(surfaceSize.x / settings.DefaultCounterWidth, surfaceSize.y / settings.DefaultCounterThickness, surfaceSize.z / settings.DefaultCounterDepth);
            desiredSizeCm.x *= ratio.x;
            desiredSizeCm.y *= ratio.y;
            desiredSizeCm.z *= ratio.z;
        }
        counterGO.transform.localScale = desiredSizeCm;

        // Tell the counter about it's scale
        counter.SetScale(counterGO.transform.localScale);

        // Apply reference scale
        counterGO.ApplyDimensionsScale();

        // set its position
        var desiredPosition = new Vector3();
        GetPositionForNewCounter(roomManager, ref desiredPosition);
        counterGO.transform.position = desiredPosition;
        // A copy takes its source's local position over the computed one, but
        // GetPositionForNewCounter still runs first.
        if (sourceCounter != null)
        {
            counterGO.transform.localPosition = sourceCounter.transform.localPosition;
        }

        var rotation = sourceCounter == null ? Quaternion.identity : sourceCounter.transform.localRotation;
        counterGO.transform.localRotation = rotation;
        // When copying, the base setting comes from the source; otherwise the prefab's own value
        // stays.
        counter.BaseOn = sourceCounter != null ? sourceCounter.BaseOn : counter.BaseOn;
        counter.ApplyScaleAndInsetToCounterBase(floorLocalPosition);

        return counter;
    }

    public delegate void RemoveDimensionsScaleFromRoomObject(RoomObjectItem roomObject);
    public delegate void RemoveDimensionsScaleFromCounter(Surface surface);
    public delegate void ApplyDimensionsScaleToCounter(GameObject value);

    /// <summary>
    /// Raises the floor spot by the default counter height converted to scene units, capped at two
    /// thirds of the way from that spot up to the camera. Example: floor 0 and camera 1.5 give a
    /// cap of 1.0. If GetCmToSceneUnit returns 100, the 91.44 cm height gives 0.9144, which stays
    /// under the cap.
    /// </summary>
    public void GetPositionForNewCounter(RoomManager room, ref Vector3 newPosition)
    {
        var settings = Singleton<ProjectEditor>.Instance.DefaultCounterSettings;
        var intersected = room.FindGoodSpotOnFloorForThingie(settings.DistanceFromCameraForInitialAdd);
        var cameraPosition = room.GetRoomCamera().transform.position;
        var maxTable = intersected.y + 2f * (cameraPosition.y - intersected.y) / 3f;
        var desiredTable = intersected.y + settings.DefaultCounterHeight / Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().GetCmToSceneUnit();
        if (desiredTable > maxTable)
        {
            intersected.y = maxTable;
        }
        else
        {
            intersected.y = desiredTable;
        }
        newPosition = intersected;
    }

}
