// Stand-in for UnityEngine.Collider: a box collider, a box of the given size (the unit cube unless the
// host sets another, as a plane's collider spans 10 x 0 x 10) placed, rotated and scaled by its
// transform; world bounds and ray hits are computed from it.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] Vector3 m_Size = Vector3.one;

        // HOST: the box's size in the object's own units, as the inspector sets it.
        public Vector3 size { get => m_Size; set => m_Size = value; }

        public Bounds bounds => UnitBoxBounds(transform, m_Size);

        // World axis-aligned bounds of a box of the given size (the unit cube, -0.5..0.5) under the transform.
        internal static Bounds UnitBoxBounds(Transform t)
        {
            return UnitBoxBounds(t, Vector3.one);
        }

        internal static Bounds UnitBoxBounds(Transform t, Vector3 size)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                Vector3 p = m.MultiplyPoint3x4(Vector3.Scale(corner, size));
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        // Ray (unit direction) against the oriented box, from outside only, as Unity does.
        internal bool Raycast(Ray ray, float maxDistance, out float distance)
        {
            distance = 0f;
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Vector3 inverseSize = new Vector3(Inverse(m_Size.x), Inverse(m_Size.y), Inverse(m_Size.z));
            Vector3 o = Vector3.Scale(toLocal.MultiplyPoint3x4(ray.origin), inverseSize);
            Vector3 d = Vector3.Scale(toLocal.MultiplyVector(ray.direction), inverseSize);
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = o[axis], da = d[axis];
                if (Mathf.Abs(da) < 1e-12f)
                {
                    if (oa < -0.5f || oa > 0.5f)
                        return false;
                    continue;
                }
                float t1 = (-0.5f - oa) / da, t2 = (0.5f - oa) / da;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > enter) enter = t1;
                if (t2 < exit) exit = t2;
                if (enter > exit)
                    return false;
            }
            if (enter < 0f || enter > maxDistance)
                return false;
            distance = enter;
            return true;
        }

        // A flat side of the box (size 0) keeps a sliver of thickness, so that rays still meet it.
        static float Inverse(float length)
        {
            return 1f / Mathf.Max(Mathf.Abs(length), 1e-4f);
        }
    }
}
