// Stand-in for UnityEngine.Renderer: materials (with Unity's per-renderer instancing on `material`),
// world bounds of the unit cube under the transform, and visibility from the enabled cameras; no drawing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Serialized so that Instantiate copies them; the copy shares the materials, as in Unity.
        [SerializeField] List<Material> m_Materials = new List<Material>();
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Transform m_ProbeAnchor;
        readonly HashSet<Material> m_Instances = new HashSet<Material>();

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Transform probeAnchor { get => m_ProbeAnchor; set => m_ProbeAnchor = value; }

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
            get => m_Materials.Count > 0 ? m_Materials[0] : null;
            set => SetFirst(value);
        }

        public Material[] sharedMaterials => m_Materials.ToArray();

        // The renderer's own copy of its first material (a blank one when it has none).
        public Material material
        {
            get
            {
                if (m_Materials.Count == 0 || m_Materials[0] == null)
                {
                    Material blank = new Material(Shader.Find("Standard"));
                    m_Instances.Add(blank);
                    SetFirst(blank);
                }
                m_Materials[0] = Instanced(m_Materials[0]);
                return m_Materials[0];
            }
            set => SetFirst(value);
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Count; i++)
                {
                    if (m_Materials[i] != null)
                        m_Materials[i] = Instanced(m_Materials[i]);
                }
                return m_Materials.ToArray();
            }
        }

        void SetFirst(Material value)
        {
            if (m_Materials.Count == 0)
                m_Materials.Add(value);
            else
                m_Materials[0] = value;
        }

        Material Instanced(Material m)
        {
            if (m_Instances.Contains(m))
                return m;
            Material copy = (Material)Object.Instantiate(m);
            m_Instances.Add(copy);
            return copy;
        }
    }
}
