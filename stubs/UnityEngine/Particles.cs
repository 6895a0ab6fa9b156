// Stand-in for Unity's ParticleSystem (engine host, not rebuilt): keeps its settings, emits and ages plain particles against Time when read, draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { World = 1 }
    public enum ParticleSystemGradientMode { Color, TwoColors = 2 }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }
            public float constant { get; set; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { colorMin = color; colorMax = color; mode = ParticleSystemGradientMode.Color; }
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; mode = ParticleSystemGradientMode.TwoColors; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public ParticleSystemGradientMode mode { get; set; }
        }

        // Module views write straight through to their system, as in Unity.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public bool loop { get => ps.m_Loop; set => ps.m_Loop = value; }
            public MinMaxCurve startLifetime { get => ps.m_StartLifetime; set => ps.m_StartLifetime = value.constant; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
            public bool useUnscaledTime => ps.m_UseUnscaledTime;
            public ParticleSystemSimulationSpace simulationSpace => ps.m_SimulationSpace;
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.m_RateOverTime; set => ps.m_RateOverTime = value.constant; }
            public float rateOverTimeMultiplier { get => ps.m_RateOverTime; set => ps.m_RateOverTime = value; }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true;
        [SerializeField] float m_StartLifetime = 5f;
        [SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] bool m_UseUnscaledTime;
        [SerializeField] ParticleSystemSimulationSpace m_SimulationSpace;
        [SerializeField] float m_RateOverTime = 10f;

        bool playing;
        float playTime, lastUpdate, toEmit;
        List<Particle> particles;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        float Now => m_UseUnscaledTime ? Time.unscaledTime : Time.time;

        public bool isPlaying { get { Advance(); return playing; } }
        public int particleCount { get { Advance(); return particles?.Count ?? 0; } }

        // Playback time since Play; setting it moves the playback point.
        public float time
        {
            get { Advance(); return playTime; }
            set { Advance(); playTime = value; }
        }

        public void Play()
        {
            Advance();
            if (!playing) playTime = 0f;
            playing = true;
            lastUpdate = Now;
        }

        public void Stop() { Advance(); playing = false; toEmit = 0f; }

        public void Emit(int count)
        {
            Advance();
            for (int i = 0; i < count; i++) Spawn(0f);
        }

        public int GetParticles(Particle[] buffer)
        {
            Advance();
            int n = Mathf.Min(buffer.Length, particles?.Count ?? 0);
            for (int i = 0; i < n; i++) buffer[i] = particles[i];
            return n;
        }

        // Replaces the live particles; those with no lifetime left are gone.
        public void SetParticles(Particle[] buffer, int size)
        {
            Advance();
            particles = new List<Particle>();
            for (int i = 0; i < size && i < buffer.Length; i++)
                if (buffer[i].remainingLifetime > 0f) particles.Add(buffer[i]);
        }

        // A particle emitted `age` seconds ago (it may already be dead).
        void Spawn(float age)
        {
            if (age >= m_StartLifetime) return;
            if (particles == null) particles = new List<Particle>();
            Vector3 at = m_SimulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero;
            particles.Add(new Particle { position = at, remainingLifetime = m_StartLifetime - age, startLifetime = m_StartLifetime });
        }

        // Brings the system up to the current time: particles age and move, emission runs while
        // playing, and a system that does not loop stops after its duration once its particles are gone.
        void Advance()
        {
            float now = Now, dt = now - lastUpdate;
            lastUpdate = now;
            if (dt <= 0f) return;
            if (particles != null)
            {
                for (int i = particles.Count - 1; i >= 0; i--)
                {
                    Particle p = particles[i];
                    p.remainingLifetime -= dt;
                    p.position += p.velocity * dt;
                    if (p.remainingLifetime <= 0f) particles.RemoveAt(i); else particles[i] = p;
                }
            }
            if (!playing) return;
            // Emission at rateOverTime while within the duration (always when looping); each
            // particle is aged by the time since it was emitted inside this step.
            float window = m_Loop ? dt : Mathf.Clamp(m_Duration - playTime, 0f, dt);
            if (m_RateOverTime > 0f)
            {
                int k = 1;
                for (float tk; (tk = (k - toEmit) / m_RateOverTime) <= window; k++) Spawn(dt - tk);
                toEmit += window * m_RateOverTime - (k - 1);
            }
            playTime += dt;
            if (!m_Loop && playTime >= m_Duration && (particles == null || particles.Count == 0)) playing = false;
        }
    }
}
