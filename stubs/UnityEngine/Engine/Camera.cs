// Stand-in for UnityEngine.Camera: perspective projection maths with Unity's conventions (the camera
// looks along +z of its transform, viewport (0,0) is bottom-left). Render draws, into the target texture,
// each visible mesh renderer of the layers it culls for as Unity's 10 x 10 plane, filled with its material's
// colour times its main texture (a Substance's input texture), nearest first; no lighting, no shaders.
using System;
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
        [SerializeField] int m_CullingMask = -1;

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }

        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }

        internal float farClipPlane => m_FarClipPlane;

        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }

        // HOST: the layers the camera draws (all by default), set in the scene.
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }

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

        // Half the side of Unity's plane mesh, in its local x and z.
        const float PlaneHalfSize = 5f;

        // Casts a ray through each pixel's centre and keeps the nearest plane it hits inside the plane's
        // square; the pixel takes that renderer's colour at the hit's texture coordinate. Unhit pixels
        // are cleared to transparent black.
        public void Render()
        {
            if (targetTexture == null)
                return;
            List<PlaneDrawing> planes = new List<PlaneDrawing>();
            foreach (GameObject root in PlayerLoop.SceneObjects)
            {
                foreach (MeshRenderer renderer in root.GetComponentsInChildren<MeshRenderer>())
                {
                    if (renderer.enabled && (m_CullingMask & (1 << renderer.gameObject.layer)) != 0 && renderer.sharedMaterial != null)
                        planes.Add(new PlaneDrawing(renderer));
                }
            }
            int width = targetTexture.width, height = targetTexture.height;
            Color32[] pixels = targetTexture.pixels;
            // The viewport's corners one unit in front of the eye: a pixel's ray passes through their blend.
            Vector3 eye = transform.position;
            Vector3 corner = UnitAhead(ViewportPointToRay(Vector3.zero), eye);
            Vector3 across = UnitAhead(ViewportPointToRay(new Vector3(1f, 0f, 0f)), eye) - corner;
            Vector3 up = UnitAhead(ViewportPointToRay(new Vector3(0f, 1f, 0f)), eye) - corner;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Ray ray = new Ray(eye, corner + across * ((x + 0.5f) / width) + up * ((y + 0.5f) / height) - eye);
                    Color32 colour = new Color32(0, 0, 0, 0);
                    float nearest = float.MaxValue;
                    foreach (PlaneDrawing plane in planes)
                    {
                        if (plane.Hit(ray, nearest, out float distance, out Color32 hitColour))
                        {
                            nearest = distance;
                            colour = hitColour;
                        }
                    }
                    pixels[y * width + x] = colour;
                }
            }
        }

        Vector3 UnitAhead(Ray ray, Vector3 eye)
        {
            Vector3 forward = transform.forward;
            return ray.origin + ray.direction * ((1f - Vector3.Dot(ray.origin - eye, forward)) / Vector3.Dot(ray.direction, forward));
        }

        // A renderer drawn as the plane mesh: its local frame, colour and texture.
        sealed class PlaneDrawing
        {
            readonly Matrix4x4 worldToLocal;
            readonly Color tint;
            readonly Color32[] texels;
            readonly int texWidth, texHeight;
            readonly Vector2 scale, offset;

            public PlaneDrawing(Renderer renderer)
            {
                worldToLocal = renderer.transform.worldToLocalMatrix;
                Material material = renderer.sharedMaterial;
                tint = material.color;
                Texture2D texture = material.mainTexture as Texture2D;
                if (texture == null && material is ProceduralMaterial substance)
                    texture = substance.InputTexture;
                if (texture != null && texture.width > 0 && texture.height > 0)
                {
                    texels = texture.GetPixels32();
                    texWidth = texture.width;
                    texHeight = texture.height;
                }
                scale = material.mainTextureScale;
                offset = material.mainTextureOffset;
            }

            public bool Hit(Ray ray, float nearerThan, out float distance, out Color32 colour)
            {
                distance = 0f;
                colour = default(Color32);
                Vector3 origin = worldToLocal.MultiplyPoint3x4(ray.origin);
                Vector3 direction = worldToLocal.MultiplyVector(ray.direction);
                // The plane is one-sided: seen only from the side its normal (local up) faces.
                if (origin.y <= 0f || direction.y > -1e-6f)
                    return false;
                distance = -origin.y / direction.y;
                if (distance <= 0f || distance >= nearerThan)
                    return false;
                Vector3 p = origin + direction * distance;
                if (Mathf.Abs(p.x) > PlaneHalfSize || Mathf.Abs(p.z) > PlaneHalfSize)
                    return false;
                Color c = tint;
                if (texels != null)
                {
                    float u = (p.x / (2f * PlaneHalfSize) + 0.5f) * scale.x + offset.x;
                    float v = (p.z / (2f * PlaneHalfSize) + 0.5f) * scale.y + offset.y;
                    int tx = (int)Math.Floor((u - Math.Floor(u)) * texWidth) % texWidth;
                    int ty = (int)Math.Floor((v - Math.Floor(v)) * texHeight) % texHeight;
                    c *= (Color)texels[ty * texWidth + tx];
                }
                c.a = 1f;
                colour = c;
                return true;
            }
        }
    }
}
