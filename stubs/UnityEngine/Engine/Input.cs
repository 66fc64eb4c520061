// Stand-in for UnityEngine.Input: touch, mouse, key and motion state (no touches, mouse or keys; the host
// sets the accelerometer through the HOST setter below).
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

        // HOST: the accelerometer reading.
        public static void SetAcceleration(Vector3 value)
        {
            acceleration = value;
        }
    }
}
