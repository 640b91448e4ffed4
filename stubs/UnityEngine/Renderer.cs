// Stand-in for the Unity engine (rendering): Renderer, which draws nothing here but keeps its
// materials and settings. As in Unity, reading material(s) gives this renderer its own copies.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        private bool m_Instanced;

        public bool enabled { get; set; } = true;
        /// <summary>
        /// isVisible is always false here, while Unity reports true whenever any camera would draw
        /// this renderer.
        /// </summary>
        public bool isVisible { get { return false; } }
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        /// <summary>
        /// bounds here is a zero-size box at the transform's position, while Unity gives the
        /// world-space box that encloses the drawn geometry.
        /// </summary>
        public Bounds bounds { get { return new Bounds((object)gameObject == null ? Vector3.zero : transform.position, Vector3.zero); } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_Instanced = false;
            }
        }

        public Material material
        {
            get
            {
                Instance();
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
            }
        }

        public Material[] materials
        {
            get
            {
                Instance();
                return (Material[])m_Materials.Clone();
            }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_Instanced = true;
            }
        }

        private void Instance()
        {
            if (m_Instanced)
                return;
            m_Instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
            {
                if (m_Materials[i] != null)
                {
                    string baseName = m_Materials[i].name;
                    m_Materials[i] = new Material(m_Materials[i]);
                    m_Materials[i].name = baseName + " (Instance)";
                }
            }
        }
    }
}
