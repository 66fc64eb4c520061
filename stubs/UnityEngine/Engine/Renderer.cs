// Stand-in for UnityEngine.Renderer: materials (with Unity's per-renderer instancing on `material`),
// world bounds of the unit cube under the transform, and visibility from the enabled cameras; no drawing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        readonly List<Material> slots = new List<Material>();
        readonly HashSet<Material> instances = new HashSet<Material>();

        public bool enabled { get; set; } = true;

        public Transform probeAnchor { get; set; }

        public Bounds bounds => Collider.UnitBoxBounds(transform);

        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                    return false;
                Bounds b = bounds;
                foreach (Camera camera in Camera.EnabledCameras())
                {
                    if (GeometryUtility.TestPlanesAABB(camera.FrustumPlanes(), b))
                        return true;
                }
                return false;
            }
        }

        public Material sharedMaterial
        {
            get => slots.Count > 0 ? slots[0] : null;
            set => SetFirst(value);
        }

        public Material[] sharedMaterials => slots.ToArray();

        // The renderer's own copy of its first material (a blank one when it has none).
        public Material material
        {
            get
            {
                if (slots.Count == 0 || slots[0] == null)
                    SetFirst(new Material(Shader.Find("Standard")));
                slots[0] = Instanced(slots[0]);
                return slots[0];
            }
            set => SetFirst(value);
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < slots.Count; i++)
                {
                    if (slots[i] != null)
                        slots[i] = Instanced(slots[i]);
                }
                return slots.ToArray();
            }
        }

        void SetFirst(Material value)
        {
            if (slots.Count == 0)
                slots.Add(value);
            else
                slots[0] = value;
        }

        Material Instanced(Material m)
        {
            if (instances.Contains(m))
                return m;
            Material copy = (Material)Object.Instantiate(m);
            instances.Add(copy);
            return copy;
        }
    }
}
