// Stand-in for UnityEngine.Mesh and MeshFilter: the arrays scripts set, kept and handed back as copies; nothing is drawn.
namespace UnityEngine
{
    public class Mesh : Object
    {
        [SerializeField] private Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] private Vector3[] m_Normals = new Vector3[0];
        [SerializeField] private Vector2[] m_UV = new Vector2[0];
        [SerializeField] private int[] m_Triangles = new int[0];

        public Mesh() { }

        internal Mesh(Mesh source)
        {
            name = source.name;
            m_Vertices = (Vector3[])source.m_Vertices.Clone();
            m_Normals = (Vector3[])source.m_Normals.Clone();
            m_UV = (Vector2[])source.m_UV.Clone();
            m_Triangles = (int[])source.m_Triangles.Clone();
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_UV.Clone(); }
            set { m_UV = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            // Unlike Unity, which rejects triangle indices that point past the vertex count and
            // reports an error, this stub stores any indices; RecalculateNormals then skips the
            // faces that use them.
            set { m_Triangles = value != null ? (int[])value.Clone() : new int[0]; }
        }

        // Each vertex gets the normalized sum of the faces it belongs to.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        private bool m_Instanced;

        // As Unity: reading gives this filter its own copy of a shared mesh.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && !m_Instanced)
                {
                    m_Mesh = new Mesh(m_Mesh) { name = m_Mesh.name + " Instance" };
                    m_Instanced = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instanced = true; }
        }
    }
}
