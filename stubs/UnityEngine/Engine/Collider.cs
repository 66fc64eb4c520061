// Stand-in for UnityEngine.Collider: a box collider, the unit cube placed, rotated and scaled by its
// transform; world bounds and ray hits are computed from it.
namespace UnityEngine
{
    public class Collider : Component
    {
        public Bounds bounds => UnitBoxBounds(transform);

        // World axis-aligned bounds of the unit cube (-0.5..0.5) under the transform.
        internal static Bounds UnitBoxBounds(Transform t)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                Vector3 p = m.MultiplyPoint3x4(corner);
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
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
            Vector3 d = toLocal.MultiplyVector(ray.direction);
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
    }
}
