// Stand-in for UnityEngine's 3D physics: colliders as boxes on their transforms, real ray casts against them, and trigger messages (OnTriggerEnter/Stay/Exit) between overlapping colliders when one is a trigger and one has a Rigidbody. Bodies do not move by themselves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal static readonly List<Collider> s_All = new List<Collider>();

        static Collider()
        {
            EngineHost.OnReset += () => { s_All.Clear(); Rigidbody.s_All.Clear(); };
        }

        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        internal override bool IsEnabledFlag { get { return m_Enabled; } }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // The world box around the collider.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBox();
                Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                Vector3 e = local.extents;
                for (int i = 0; i < 8; i++)
                    world.Encapsulate(transform.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return world;
            }
        }

        internal virtual Bounds LocalBox() { return new Bounds(Vector3.zero, Vector3.zero); }

        internal bool Live { get { return this != null && m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }

        // Slab test in the collider's own space, so rotation and scale count.
        internal bool Cast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Bounds box = LocalBox();
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformVector(ray.direction);
            Vector3 min = box.min, max = box.max;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = 0;
            float sign = 1f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                float s = -1f;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1f; }
                if (t1 > enter) { enter = t1; axis = i; sign = s; }
                exit = Mathf.Min(exit, t2);
            }
            if (enter > exit || exit < 0f) return false;
            // A ray whose origin is inside the box hits it at distance 0 in this stub, unlike
            // Unity, where a ray cast never reports a collider that contains its origin.
            float t = Mathf.Max(enter, 0f);
            if (t > maxDistance) return false;
            Vector3 n = Vector3.zero;
            n[axis] = sign;
            hit = new RaycastHit(this, ray.GetPoint(t), transform.TransformDirection(n).normalized, t);
            return true;
        }

        private void Awake() { s_All.Add(this); }

        private void OnDestroy() { s_All.Remove(this); }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override Bounds LocalBox() { return new Bounds(m_Center, m_Size); }
    }

    // Marks the body that makes trigger messages flow, as in Unity; it is not simulated.
    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> s_All = new List<Rigidbody>();

        private void Awake()
        {
            s_All.Add(this);
            Physics.Touch();
        }

        private void OnDestroy() { s_All.Remove(this); }
    }

    public struct RaycastHit
    {
        private Collider m_Collider;
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Collider collider { get { return m_Collider; } }
        public float distance { get { return m_Distance; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    // What OnCollision* messages carry; solid collisions are not simulated, so none is sent.
    public class Collision
    {
        public Transform transform { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        private static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        static Physics()
        {
            EngineHost.BeforeUpdate += SendTriggers;
            EngineHost.OnReset += () => s_Touching.Clear();
        }

        // Makes sure the per-frame trigger check is hooked.
        internal static void Touch() { }

        // The nearest hit among live, enabled colliders whose layer is in the mask (the Ignore Raycast layer is left out by default).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider c in Collider.s_All.ToArray())
            {
                RaycastHit h;
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.Cast(ray, maxDistance, out h)) continue;
                if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
            }
            return found;
        }

        /// <summary>
        /// Runs once before each Update from the host's frame hook, unlike Unity, which sends
        /// trigger messages from its fixed-timestep physics step, so here they come once a frame
        /// whatever the fixed timestep.
        /// </summary>
        private static void SendTriggers()
        {
            if (Rigidbody.s_All.Count == 0 && s_Touching.Count == 0) return;
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            Collider[] all = Collider.s_All.ToArray();
            foreach (Collider a in all)
            {
                if (!a.Live || a.attachedRigidbody == null) continue;
                foreach (Collider b in all)
                {
                    if (a == b || !b.Live || !(a.isTrigger || b.isTrigger) || a.attachedRigidbody == b.attachedRigidbody) continue;
                    (Collider, Collider) pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    // Overlap is judged on the world-aligned boxes around the colliders, so a
                    // rotated box touches others sooner than its true shape would in Unity.
                    if (!now.Contains(pair) && a.bounds.Intersects(b.bounds)) now.Add(pair);
                }
            }
            foreach ((Collider, Collider) pair in now)
                Send(pair, s_Touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach ((Collider, Collider) pair in s_Touching)
                if (!now.Contains(pair) && pair.Item1 != null && pair.Item2 != null) Send(pair, "OnTriggerExit");
            s_Touching = now;
        }

        private static void Send((Collider, Collider) pair, string message)
        {
            if (pair.Item1 != null && pair.Item2 != null) pair.Item1.gameObject.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver);
            if (pair.Item1 != null && pair.Item2 != null) pair.Item2.gameObject.SendMessage(message, pair.Item1, SendMessageOptions.DontRequireReceiver);
        }
    }
}
