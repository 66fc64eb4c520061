// Stand-in for UnityEngine.GeometryUtility: camera frustum planes and the plane/box test (real maths).
namespace UnityEngine
{
    public static class GeometryUtility
    {
        // Six planes with inward normals: left, right, bottom, top, near, far.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            return camera.FrustumPlanes();
        }

        // False only when the box lies wholly on the outer side of one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 center = bounds.center;
            Vector3 extents = bounds.size * 0.5f;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                float radius = extents.x * Mathf.Abs(n.x) + extents.y * Mathf.Abs(n.y) + extents.z * Mathf.Abs(n.z);
                if (Vector3.Dot(n, center) + plane.distance + radius < 0f)
                    return false;
            }
            return true;
        }
    }
}
