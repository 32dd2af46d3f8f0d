// Stand-in for UnityEngine.ParticleSystem (Unity's engine is not available here): play state over
// game time, the main settings and the emission rate; no particles are simulated or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            float max;

            public MinMaxCurve(float constant)
            {
                max = constant;
            }

            public float constantMax
            {
                get { return max; }
            }
        }

        // A view of its system's settings, as Unity's modules are.
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rate
            {
                get { return system.emissionRate; }
                set { system.emissionRate = value; }
            }
        }

        [SerializeField]
        bool loopValue = true;
        [SerializeField]
        float durationValue = 5f;
        [SerializeField]
        float startSizeValue = 1f;
        [SerializeField]
        float startLifetimeValue = 5f;
        [SerializeField]
        MinMaxCurve emissionRate = new MinMaxCurve(10f);
        bool playing;
        float playStart;
        int emitted;

        public bool loop
        {
            get { return loopValue; }
            set { loopValue = value; }
        }

        public float duration
        {
            get { return durationValue; }
            set { durationValue = value; }
        }

        public float startSize
        {
            get { return startSizeValue; }
            set { startSizeValue = value; }
        }

        public float startLifetime
        {
            get { return startLifetimeValue; }
            set { startLifetimeValue = value; }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        // Playing from Play: until Stop while looping, else for duration seconds of game time.
        public bool isPlaying
        {
            get { return playing && (loopValue || Time.time < playStart + durationValue); }
        }

        // As in Unity, Play and Stop act on the child systems too.
        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (!system.isPlaying)
                {
                    system.playing = true;
                    system.playStart = Time.time;
                }
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
            {
                system.playing = false;
            }
        }

        public void Emit(int count)
        {
            emitted += count;
        }
    }
}
