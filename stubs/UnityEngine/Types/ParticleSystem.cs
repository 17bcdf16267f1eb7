// Stand-in for Unity's UnityEngine.ParticleSystem (legacy members): keeps its playing state and settings; no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool enableEmission { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;

        public void Play() { isPlaying = true; }
    }
}
