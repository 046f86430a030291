// Stand-in for UnityEngine.ParticleSystem: no drawing; while playing it emits particles at its rate for its duration (again and again when looping), each living
// startLifetime seconds and moving from the emitter along its forward axis at startSpeed (local simulation space). With the collision module on, a particle that
// reaches a 3D collider dies there and OnParticleCollision goes, once a frame, to the scripts of the system (with the collider's object) and of the collider (with the system's).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private static readonly List<ParticleSystem> systems = new List<ParticleSystem>();

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
        }

        // Like the engine's, a view onto the system: setting through a copy changes the system.
        public struct MainModule
        {
            internal ParticleSystem system;
            public bool useUnscaledTime { get { return system._useUnscaledTime; } set { system._useUnscaledTime = value; } }
            public int maxParticles { get { return system._maxParticles; } set { system._maxParticles = value; } }
        }

        [SerializeField] private float _duration = 5f, _startLifetime = 5f, _startSpeed = 5f, _startSize = 1f, _emissionRate = 10f;
        [SerializeField] private int _maxParticles = 1000;
        [SerializeField] private bool _loop = true, _playOnAwake = true, _useUnscaledTime, _collision;
        private readonly List<Particle> particles = new List<Particle>();
        private bool playing, wasActive;
        private float time, toEmit;

        static ParticleSystem()
        {
            EngineHost.FrameStarting += () => { foreach (var p in systems.ToArray()) p.Tick(); };
            EngineHost.Resetting += () => systems.Clear();
        }

        private ParticleSystem() { systems.Add(this); }

        public MainModule main { get { return new MainModule { system = this }; } }
        public float emissionRate { get { return _emissionRate; } set { _emissionRate = value; } }
        public float startSize { get { return _startSize; } set { _startSize = value; } }
        public int particleCount { get { return particles.Count; } }

        // Emitting, or with particles still alive (here or, with withChildren, in a child system); a system activated this frame plays already.
        public bool IsAlive(bool withChildren)
        {
            Sync();
            if (playing || particles.Count > 0) return true;
            return withChildren && GetComponentsInChildren<ParticleSystem>(true).Any(p => p != this && p.IsAlive(false));
        }

        public int GetParticles(Particle[] particles)
        {
            var n = System.Math.Min(particles.Length, this.particles.Count);
            for (var i = 0; i < n; i++) particles[i] = this.particles[i];
            return n;
        }

        // The given particles replace the live ones; those with no lifetime left die.
        public void SetParticles(Particle[] particles, int size)
        {
            this.particles.Clear();
            this.particles.AddRange(particles.Take(size).Where(p => p.remainingLifetime > 0f));
        }

        // Starts on enable when playOnAwake is set; a disabled system stops and loses its particles.
        private void Sync()
        {
            if (destroyed) { systems.Remove(this); wasActive = false; return; }
            var active = gameObject.activeInHierarchy;
            if (active == wasActive) return;
            wasActive = active;
            if (!active) { playing = false; particles.Clear(); }
            else if (_playOnAwake) { playing = true; time = toEmit = 0f; }
        }

        private void Tick()
        {
            Sync();
            if (!wasActive) return;
            var dt = _useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            var hits = new List<GameObject>();
            for (var i = particles.Count - 1; i >= 0; i--)
            {
                var p = particles[i];
                var from = transform.TransformPoint(p.position);
                p.position += Vector3.forward * _startSpeed * dt;
                p.remainingLifetime -= dt;
                var to = transform.TransformPoint(p.position);
                RaycastHit hit;
                if (_collision && to != from && Physics.Raycast(new Ray(from, to - from), out hit, (to - from).magnitude))
                {
                    if (!hits.Contains(hit.collider.gameObject)) hits.Add(hit.collider.gameObject);
                    p.remainingLifetime = 0f;
                }
                if (p.remainingLifetime <= 0f) particles.RemoveAt(i); else particles[i] = p;
            }
            foreach (var other in hits)
            {
                gameObject.SendMessage("OnParticleCollision", other, SendMessageOptions.DontRequireReceiver);
                other.SendMessage("OnParticleCollision", gameObject, SendMessageOptions.DontRequireReceiver);
            }
            if (!playing) return;
            time += dt;
            toEmit += _emissionRate * dt;
            for (; toEmit >= 1f; toEmit -= 1f)
                if (particles.Count < _maxParticles) particles.Add(new Particle { position = Vector3.zero, remainingLifetime = _startLifetime });
            if (!_loop && time >= _duration) playing = false;
        }
    }
}
