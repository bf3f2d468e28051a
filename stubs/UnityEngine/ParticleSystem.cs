// Stand-in for UnityEngine.ParticleSystem: keeps its start settings and play state; emitted particles are not drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private MinMaxCurve _startLifetime = 5f;
        private MinMaxCurve _startSize = 1f;
        private MinMaxCurve _startSpeed = 5f;
        private MinMaxCurve _startRotation = 0f;
        private MinMaxGradient _startColor = Color.white;
        private bool _isPlaying = true;
        private int _emitted;

        public MainModule main => new MainModule(this);

        /// <summary>The start lifetime in seconds (the old single-value form of main.startLifetime).</summary>
        public float startLifetime
        {
            get { return _startLifetime.constant; }
            set { _startLifetime = value; }
        }

        public bool isPlaying => _isPlaying;

        public bool isStopped => !_isPlaying;

        /// <summary>How many particles were emitted since the last Clear.</summary>
        public int particleCount => _emitted;

        public void Play()
        {
            _isPlaying = true;
        }

        public void Stop()
        {
            _isPlaying = false;
        }

        public void Clear()
        {
            _emitted = 0;
        }

        /// <summary>
        /// Emit only adds to a counter and no particle ever dies, so particleCount only falls on
        /// Clear, whereas Unity counts live particles, which drop as their lifetimes end.
        /// </summary>
        public void Emit(int count)
        {
            _emitted += count;
        }

        /// <summary>
        /// emitParams is ignored here; Unity uses its set fields in place of the start settings for
        /// these particles.
        /// </summary>
        public void Emit(EmitParams emitParams, int count)
        {
            _emitted += count;
        }

        public void Emit(Particle particle)
        {
            _emitted++;
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public MinMaxCurve startLifetime
            {
                get { return _system._startLifetime; }
                set { _system._startLifetime = value; }
            }

            public MinMaxCurve startSize
            {
                get { return _system._startSize; }
                set { _system._startSize = value; }
            }

            public MinMaxCurve startSpeed
            {
                get { return _system._startSpeed; }
                set { _system._startSpeed = value; }
            }

            public MinMaxCurve startRotation
            {
                get { return _system._startRotation; }
                set { _system._startRotation = value; }
            }

            public MinMaxGradient startColor
            {
                get { return _system._startColor; }
                set { _system._startColor = value; }
            }
        }

        /// <summary>
        /// Holds a single constant; Unity's MinMaxCurve also has curve and two-value modes.
        /// </summary>
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
            public float rotation { get; set; }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float size { get; set; }
            public float rotation { get; set; }
            public Color32 color { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
        }
    }
}
