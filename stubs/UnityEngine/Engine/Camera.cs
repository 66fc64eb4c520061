// Stand-in for UnityEngine.Camera: perspective projection maths with Unity's conventions (the camera
// looks along +z of its transform, viewport (0,0) is bottom-left); Render only clears the target texture.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        // Kept as serialized fields so that Instantiate copies them, as Unity does.
        [SerializeField] Rect m_NormalizedRect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] RenderTexture m_TargetTexture;

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }

        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }

        internal float farClipPlane => m_FarClipPlane;

        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }

        // The first enabled camera of the live scene.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in EnabledCameras())
                    return camera;
                return null;
            }
        }

        // The enabled cameras of the live scene, in scene order.
        internal static IEnumerable<Camera> EnabledCameras()
        {
            foreach (GameObject root in PlayerLoop.SceneObjects)
            {
                foreach (Camera camera in root.GetComponentsInChildren<Camera>())
                {
                    if (camera.enabled)
                        yield return camera;
                }
            }
        }

        float TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;

        float TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public Rect pixelRect
        {
            get
            {
                float w = TargetWidth, h = TargetHeight;
                Rect n = m_NormalizedRect;
                return new Rect(n.x * w, n.y * h, n.width * w, n.height * h);
            }
            set
            {
                float w = TargetWidth, h = TargetHeight;
                m_NormalizedRect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }

        public int pixelWidth => (int)pixelRect.width;

        public int pixelHeight => (int)pixelRect.height;

        internal float aspect
        {
            get
            {
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
        }

        float TanHalfFov => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Point relative to the camera, in its right/up/forward axes (scale is ignored, as in Unity).
        Vector3 ToCameraAxes(Vector3 worldPoint)
        {
            Transform t = transform;
            Vector3 d = worldPoint - t.position;
            return new Vector3(Vector3.Dot(d, t.right), Vector3.Dot(d, t.up), Vector3.Dot(d, t.forward));
        }

        Vector3 FromCameraAxes(Vector3 local)
        {
            Transform t = transform;
            return t.right * local.x + t.up * local.y + t.forward * local.z;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = ToCameraAxes(position);
            float tan = TanHalfFov;
            float x = c.x / (c.z * tan * aspect);
            float y = c.y / (c.z * tan);
            return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        // The ray starts on the near plane and goes through the viewport point; position.z is ignored.
        public Ray ViewportPointToRay(Vector3 position)
        {
            float tan = TanHalfFov;
            Vector3 local = new Vector3((position.x * 2f - 1f) * tan * aspect, (position.y * 2f - 1f) * tan, 1f);
            Vector3 direction = FromCameraAxes(local);
            Vector3 origin = transform.position + direction * nearClipPlane;
            return new Ray(origin, direction.normalized);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect r = pixelRect;
            return ViewportPointToRay(new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z));
        }

        // Frustum planes with inward normals, in Unity's order: left, right, bottom, top, near, far.
        internal Plane[] FrustumPlanes()
        {
            Transform t = transform;
            Vector3 eye = t.position;
            Vector3 forward = t.forward;
            float tanV = TanHalfFov;
            float tanH = tanV * aspect;
            return new Plane[]
            {
                new Plane(FromCameraAxes(new Vector3(1f, 0f, tanH)).normalized, eye),
                new Plane(FromCameraAxes(new Vector3(-1f, 0f, tanH)).normalized, eye),
                new Plane(FromCameraAxes(new Vector3(0f, 1f, tanV)).normalized, eye),
                new Plane(FromCameraAxes(new Vector3(0f, -1f, tanV)).normalized, eye),
                new Plane(forward, eye + forward * nearClipPlane),
                new Plane(-forward, eye + forward * farClipPlane),
            };
        }

        // No rasterizing: the target texture is cleared.
        public void Render()
        {
            if (targetTexture == null)
                return;
            Color32[] pixels = targetTexture.pixels;
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = new Color32(0, 0, 0, 0);
        }
    }
}
