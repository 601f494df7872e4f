// Stand-in for UnityEngine.Material and Shader: property values kept in dictionaries; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;
        [SerializeField] private int m_CustomRenderQueue = -1;
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_CustomRenderQueue = source.m_CustomRenderQueue;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        // -1 means the shader's own queue (2000, Geometry, for a shader that says nothing).
        public int renderQueue
        {
            // The shader is never consulted, so any material left at -1 reads 2000, unlike Unity,
            // where a transparent shader's queue, for instance, comes back.
            get { return m_CustomRenderQueue >= 0 ? m_CustomRenderQueue : 2000; }
            set { m_CustomRenderQueue = value; }
        }

        // No shader source here: a material has the properties that were given a value.
        public bool HasProperty(string name)
        {
            return m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name) || m_Textures.ContainsKey(name);
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }

        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { Color v; return m_Colors.TryGetValue(name, out v) ? v : new Color(0f, 0f, 0f, 0f); }

        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture mainTexture { get { Texture t; return m_Textures.TryGetValue("_MainTex", out t) ? t : null; } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public Vector2 mainTextureOffset { get; set; }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

        // Every shader name is known: the same Shader object comes back for the same name.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Shader s;
            // Unlike Unity, which gives null for a name with no shader in the build, this stub
            // makes one for any new name.
            if (!s_Found.TryGetValue(name, out s) || s == null)
            {
                s = new Shader();
                s.name = name;
                s_Found[name] = s;
            }
            return s;
        }
    }
}
