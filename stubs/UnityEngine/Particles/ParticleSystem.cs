// Stand-in for UnityEngine.ParticleSystem: nothing is drawn, but a system plays for its duration, emits at its rate up to maxParticles and its particles live their lifetime, in simulated time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private float m_ConstantMin;
            [SerializeField] private float m_ConstantMax;

            public MinMaxCurve(float constant) { m_ConstantMin = 0f; m_ConstantMax = constant; }

            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }

            // A constant curve: Unity's constant is its upper value.
            internal float Value { get { return m_ConstantMax; } }
        }

        // A particle, placed in world space.
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
        }

        // Reads and writes go to the system, as Unity's module accessors do.
        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public MinMaxCurve rate { get { return m_System.m_Rate; } set { m_System.m_Rate = value; } }
        }

        private static readonly List<ParticleSystem> s_Running = new List<ParticleSystem>();

        static ParticleSystem()
        {
            EngineHost.BeforeUpdate += TickAll;
            EngineHost.OnReset += () => s_Running.Clear();
        }

        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Looping = true;
        [SerializeField] private float m_StartLifetime = 5f;
        [SerializeField] private int m_MaxParticles = 1000;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private MinMaxCurve m_Rate = new MinMaxCurve(10f);

        private readonly List<Particle> m_Particles = new List<Particle>();
        private bool m_Playing;
        private bool m_Paused;
        private float m_Time;
        private float m_ToEmit;

        public float duration { get { return m_Duration; } }
        public int maxParticles { get { return m_MaxParticles; } set { m_MaxParticles = Math.Max(0, value); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPaused { get { return m_Paused; } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (!ps.m_Paused) { ps.m_Time = 0f; ps.m_ToEmit = 0f; }
                ps.m_Playing = true;
                ps.m_Paused = false;
                if (!s_Running.Contains(ps)) s_Running.Add(ps);
            }
        }

        // Emission stops; particles already out live on.
        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                ps.m_Playing = false;
                ps.m_Paused = false;
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
                if (ps.m_Playing || ps.m_Particles.Count > 0) ps.m_Paused = true;
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_Particles.Count);
            m_Particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++)
                if (particles[i].remainingLifetime > 0f) m_Particles.Add(particles[i]);
        }

        private IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            if (!withChildren || gameObject == null) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake) Play(false);
        }

        // Turning the object off stops the system and clears its particles, as in Unity.
        private void OnDisable()
        {
            m_Playing = m_Paused = false;
            m_Particles.Clear();
        }

        private static void TickAll()
        {
            float dt = Time.deltaTime;
            for (int i = s_Running.Count - 1; i >= 0; i--)
            {
                ParticleSystem ps = s_Running[i];
                if (ps == null || (!ps.m_Playing && ps.m_Particles.Count == 0)) { s_Running.RemoveAt(i); continue; }
                if (!ps.m_Paused) ps.Tick(dt);
            }
        }

        private void Tick(float dt)
        {
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                Particle p = m_Particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) m_Particles.RemoveAt(i);
                else m_Particles[i] = p;
            }
            if (!m_Playing) return;
            m_Time += dt;
            if (!m_Looping && m_Time >= m_Duration)
            {
                // The system plays on until its last particle has died.
                if (m_Particles.Count == 0) m_Playing = false;
                return;
            }
            // Only the rate's upper constant drives emission; Unity's curve modes and lower
            // constant are not evaluated in this stub.
            m_ToEmit += m_Rate.Value * dt;
            Vector3 at = transform.position;
            while (m_ToEmit >= 1f)
            {
                m_ToEmit -= 1f;
                // A particle stays where it was emitted for its whole life, unlike Unity, where
                // each particle moves at its start speed.
                if (m_Particles.Count < m_MaxParticles) m_Particles.Add(new Particle { position = at, remainingLifetime = m_StartLifetime });
            }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}
