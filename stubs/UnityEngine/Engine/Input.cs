// Stand-in for UnityEngine.Input: touch, mouse, key and motion state (no touches, mouse or keys; the host
// sets the accelerometer through the HOST setter below).
namespace UnityEngine
{
    public static class Input
    {
        static readonly Touch[] touches = new Touch[0];

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        public static Vector3 mousePosition => Vector3.zero;

        public static bool GetMouseButton(int button) => false;

        public static bool GetMouseButtonDown(int button) => false;

        public static bool GetMouseButtonUp(int button) => false;

        public static bool GetKey(KeyCode key) => false;

        public static Vector3 acceleration { get; private set; }

        public static DeviceOrientation deviceOrientation => DeviceOrientation.Unknown;

        // HOST: the accelerometer reading.
        public static void SetAcceleration(Vector3 value)
        {
            acceleration = value;
        }
    }
}
