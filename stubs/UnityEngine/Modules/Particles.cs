// Stand-in for UnityEngine's particle module: ParticleSystem stores whether it plays and whether it emits.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public bool emissionEnabled = true;
        public EmissionModule emission { get { return new EmissionModule { mySystem = this }; } }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }

        public struct EmissionModule
        {
            public ParticleSystem mySystem;
            public bool enabled { get { return mySystem.emissionEnabled; } set { mySystem.emissionEnabled = value; } }
        }
    }
}
