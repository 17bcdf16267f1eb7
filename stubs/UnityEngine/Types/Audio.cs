// Stand-in for Unity's UnityEngine.AudioSource and AudioClip: a source keeps its settings and is "playing" from Play until Stop or Pause; no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length => 0f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() { time = 0f; isPlaying = true; }
        public void Stop() { time = 0f; isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = true; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }
}
