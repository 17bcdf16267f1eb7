// Stand-in for Unity's UnityEngine.AudioSource and AudioClip: a source keeps its settings; no sound. Clips have no length here, so a source that
// does not loop has finished once the frame it started in is over; a looping one plays until Stop or Pause.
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
        public bool loop { get; set; }
        public float time { get; set; }
        bool playing;
        int startFrame;
        public bool isPlaying { get { return playing && (loop || Time.frameCount == startFrame); } }

        public void Play() { time = 0f; playing = true; startFrame = Time.frameCount; }
        public void Stop() { time = 0f; playing = false; }
        public void Pause() { playing = false; }
        public void UnPause() { playing = true; startFrame = Time.frameCount; }
    }
}
