// Stand-in for UnityEngine.Physics: ray casts against the box colliders of the live scene.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        // Every layer but "Ignore Raycast" (2), as in Unity.
        const int DefaultRaycastLayers = ~(1 << 2);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 direction = ray.direction.normalized;
            Ray unitRay = new Ray(ray.origin, direction);
            foreach (GameObject root in PlayerLoop.SceneObjects)
            {
                if (root == null)
                    continue;
                foreach (Collider collider in root.GetComponentsInChildren<Collider>())
                {
                    if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                        continue;
                    float distance;
                    if (!collider.Raycast(unitRay, maxDistance, out distance))
                        continue;
                    hits.Add(MakeHit(collider, unitRay.GetPoint(distance), distance));
                }
            }
            return hits.ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        }

        // The nearest hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit hit in RaycastAll(new Ray(origin, direction), maxDistance, layerMask))
            {
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Only the point, the distance and the collider are set here; a Unity hit also carries the
        /// surface normal at the point, which this stub leaves at its default.
        /// </summary>
        static RaycastHit MakeHit(Collider collider, Vector3 point, float distance)
        {
            RaycastHit hit = new RaycastHit();
            hit.point = point;
            hit.distance = distance;
            hit.m_Collider = collider;
            return hit;
        }
    }
}
