// Stand-in for UnityEngine.Renderer and its kinds (mesh, skinned mesh, sprite, line): holders of what scripts set; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private string m_SortingLayerName = "Default";
        // Slots already replaced by this renderer's own copies (Unity copies shared materials on first access).
        private bool[] m_Instanced;

        internal override bool IsEnabledFlag { get { return m_Enabled; } }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value ?? "Default"; } }

        public Material sharedMaterial
        {
            get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                if (m_Instanced != null && m_Instanced.Length > 0) m_Instanced[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return m_Materials != null ? (Material[])m_Materials.Clone() : new Material[0]; }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = null; }
        }

        public Material material
        {
            get { return m_Materials != null && m_Materials.Length > 0 ? Instance(0) : null; }
            set { sharedMaterial = value; MarkInstanced(0); }
        }

        public Material[] materials
        {
            get
            {
                if (m_Materials == null) return new Material[0];
                Material[] result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++) result[i] = Instance(i);
                return result;
            }
            set
            {
                m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
                m_Instanced = new bool[m_Materials.Length];
                for (int i = 0; i < m_Instanced.Length; i++) m_Instanced[i] = true;
            }
        }

        // The world box: a sprite's own box, or a unit box, scaled and placed by the transform.
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Bounds local = LocalBounds();
                Vector3 s = t.lossyScale;
                // Only the size is scaled here and rotation is ignored, so a rotated object gets
                // the same box as an unrotated one, whereas Unity gives the axis-aligned box that
                // encloses the rotated object.
                Vector3 size = new Vector3(Mathf.Abs(local.size.x * s.x), Mathf.Abs(local.size.y * s.y), Mathf.Abs(local.size.z * s.z));
                return new Bounds(t.TransformPoint(local.center), size);
            }
        }

        /// <summary>
        /// Unlike Unity, which sizes a mesh or line renderer's box from its mesh or points, every
        /// renderer except a sprite one gets a unit cube here.
        /// </summary>
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.one); }

        private Material Instance(int i)
        {
            Material m = m_Materials[i];
            if (m == null) return null;
            if (m_Instanced == null || m_Instanced.Length != m_Materials.Length)
            {
                bool[] grown = new bool[m_Materials.Length];
                if (m_Instanced != null) Array.Copy(m_Instanced, grown, Math.Min(grown.Length, m_Instanced.Length));
                m_Instanced = grown;
            }
            if (!m_Instanced[i])
            {
                m = new Material(m);
                m.name = m_Materials[i].name + " (Instance)";
                m_Materials[i] = m;
                m_Instanced[i] = true;
            }
            return m;
        }

        private void MarkInstanced(int i)
        {
            if (m_Instanced == null || m_Instanced.Length != m_Materials.Length) m_Instanced = new bool[m_Materials.Length];
            m_Instanced[i] = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX;
        [SerializeField] private bool m_FlipY;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
        public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }

        internal override Bounds LocalBounds()
        {
            if (m_Sprite == null) return new Bounds(Vector3.zero, Vector3.zero);
            Bounds b = m_Sprite.bounds;
            Vector3 c = b.center;
            if (m_FlipX) c.x = -c.x;
            if (m_FlipY) c.y = -c.y;
            return new Bounds(c, b.size);
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set
            {
                Vector3[] resized = new Vector3[Math.Max(0, value)];
                Array.Copy(m_Positions, resized, Math.Min(resized.Length, m_Positions.Length));
                m_Positions = resized;
            }
        }

        // As Unity: copies up to positionCount points and leaves the count as it is.
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        }
    }
}
