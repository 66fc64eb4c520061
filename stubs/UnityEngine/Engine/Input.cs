// Stand-in for UnityEngine.Input: touch, mouse, key and motion state, fed by the host through the
// HOST setters below (a desktop without input by default).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static Touch[] touches = new Touch[0];
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3];
        static readonly bool[] mouseDown = new bool[3];
        static readonly bool[] mouseUp = new bool[3];

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) => mouseHeld[button];

        public static bool GetMouseButtonDown(int button) => mouseDown[button];

        public static bool GetMouseButtonUp(int button) => mouseUp[button];

        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);

        public static Vector3 acceleration { get; private set; }

        public static DeviceOrientation deviceOrientation { get; private set; }

        // HOST: the touches of the current frame (none clears them).
        public static void SetTouches(params Touch[] current)
        {
            touches = current ?? new Touch[0];
        }

        // HOST: the pointer position in screen pixels.
        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
        }

        // HOST: a mouse button's state for the current frame: held, pressed this frame, released this frame.
        public static void SetMouseButton(int button, bool held, bool down, bool up)
        {
            mouseHeld[button] = held;
            mouseDown[button] = down;
            mouseUp[button] = up;
        }

        // HOST: whether a key is held.
        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
                keysHeld.Add(key);
            else
                keysHeld.Remove(key);
        }

        // HOST: the accelerometer reading.
        public static void SetAcceleration(Vector3 value)
        {
            acceleration = value;
        }

        // HOST: the device orientation.
        public static void SetDeviceOrientation(DeviceOrientation value)
        {
            deviceOrientation = value;
        }
    }
}
