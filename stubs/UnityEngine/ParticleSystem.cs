// Stand-in for Unity's ParticleSystem: keeps the values set on it; emits no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool loop = true;
        public bool enableEmission = true;
        public float duration = 5f;

        /// <summary>Always 0: no particle is ever emitted.</summary>
        public int particleCount
        {
            get { return 0; }
        }

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}
