// Stand-in for UnityEngine.Camera: nothing is drawn, but the point conversions do the real orthographic or perspective maths from the camera's transform and Screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // Enabled cameras on active objects, in the order they were enabled.
        private static readonly List<Camera> s_Enabled = new List<Camera>();

        static Camera() { EngineHost.OnReset += () => s_Enabled.Clear(); }

        // The first enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                // Unlike Unity, whose Camera.main gives null when no enabled camera is tagged
                // MainCamera, this stub falls back to the first enabled camera.
                foreach (Camera c in s_Enabled)
                    if (c != null && c.CompareTag("MainCamera")) return c;
                foreach (Camera c in s_Enabled)
                    if (c != null) return c;
                return null;
            }
        }

        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private float m_Depth;
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private RenderTexture m_TargetTexture;

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        // Half the viewport's height in world units.
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        // Vertical, in degrees.
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        private void OnEnable() { s_Enabled.Add(this); }

        private void OnDisable() { s_Enabled.Remove(this); }

        /// <summary>
        /// With a target texture, this stub ignores the viewport rect and uses the whole texture,
        /// unlike Unity, which scales the rect to the texture's size.
        /// </summary>
        private float PixelWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : m_Rect.width * Screen.width; } }
        private float PixelHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : m_Rect.height * Screen.height; } }
        private float Aspect { get { float h = PixelHeight; return h > 0f ? PixelWidth / h : 1f; } }
        private Vector2 PixelOrigin
        {
            get { return m_TargetTexture != null ? Vector2.zero : new Vector2(m_Rect.x * Screen.width, m_Rect.y * Screen.height); }
        }

        // The camera looks along its local +z; viewport (0,0) is the bottom left, z the distance in front.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 p = Quaternion.Inverse(t.rotation) * (position - t.position);
            float halfHeight = m_Orthographic ? m_OrthographicSize : p.z * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            if (halfHeight == 0f) return new Vector3(0.5f, 0.5f, p.z);
            return new Vector3(0.5f + p.x / (2f * halfHeight * Aspect), 0.5f + p.y / (2f * halfHeight), p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float halfHeight = m_Orthographic ? m_OrthographicSize : position.z * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 p = new Vector3((position.x - 0.5f) * 2f * halfHeight * Aspect, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return t.position + t.rotation * p;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Vector2 o = PixelOrigin;
            return new Vector3(o.x + v.x * PixelWidth, o.y + v.y * PixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 o = PixelOrigin;
            float w = PixelWidth, h = PixelHeight;
            return ViewportToWorldPoint(new Vector3(w > 0f ? (position.x - o.x) / w : 0.5f, h > 0f ? (position.y - o.y) / h : 0.5f, position.z));
        }

        // From the near plane, along the view (orthographic) or away from the eye (perspective).
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Vector3 direction = m_Orthographic ? transform.forward : near - transform.position;
            return new Ray(near, direction);
        }
    }
}
