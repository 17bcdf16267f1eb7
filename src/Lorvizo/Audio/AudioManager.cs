/*
 * Plays sound effects and one background track. Sound sources are added to the object on demand
 * and reused once finished, so their number only grows. Turning sound off stops them all. The
 * background source is made on first use and keeps its clip while music is off. Together with
 * pausedBackground, that clip decides whether switching music back on restarts the track.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Lorvizo.Audio
{
    /// <summary>
    /// Plays sounds and background music through AudioSources on one object kept across scene loads.
    /// The sound and music switches are saved in PlayerPrefs, so they survive a restart.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        private const string SoundKey = "AudioManager.soundEnabled";
        private const string MusicKey = "AudioManager.musicEnabled";

        private static AudioManager p_instance;

        public static AudioManager instance
        {
            get
            {
                // Unity's overloaded null check also catches a destroyed instance, so a destroyed
                // manager is replaced by a fresh one on next access.
                if (p_instance == null)
                {
                    var go = new GameObject("AudioManager");
                    DontDestroyOnLoad(go);
                    p_instance = go.AddComponent<AudioManager>();
                }
                return p_instance;
            }
        }

        public float soundVolume = 1f;
        public float musicVolume = 1f;

        public bool paused { get; private set; }
        public bool pausedBackground { get; private set; }

        private List<AudioSource> sources = new List<AudioSource>();
        private AudioSource background;

        private AudioSource Background
        {
            get
            {
                // Made lazily; isBackgroundMusicPlaying reads the field instead, so asking never
                // creates a source.
                if (background == null)
                    background = gameObject.AddComponent<AudioSource>();
                return background;
            }
        }

        public bool soundEnabled
        {
            // The default of 1 means sound counts as on until the player first switches it off.
            // Each set is saved at once.
            get { return PlayerPrefs.GetInt(SoundKey, 1) == 1; }
            set
            {
                PlayerPrefs.SetInt(SoundKey, value ? 1 : 0);
                PlayerPrefs.Save();
                if (!value)
                    Stop();
            }
        }

        public bool musicEnabled
        {
            get { return PlayerPrefs.GetInt(MusicKey, 1) == 1; }
            set
            {
                PlayerPrefs.SetInt(MusicKey, value ? 1 : 0);
                PlayerPrefs.Save();
                if (!value)
                    Background.Stop();
                // Switching music back on restarts the last background clip unless it is paused.
                else if (Background.clip != null && !pausedBackground && !Background.isPlaying)
                    Background.Play();
            }
        }

        public bool isBackgroundMusicPlaying
        {
            get { return background != null && background.isPlaying; }
        }

        /// <summary>
        /// Returns null when sound is off or there is no clip; otherwise the source playing it. A
        /// source is reused once it has finished, unless sounds are paused.
        /// </summary>
        public AudioSource Play(AudioClip clip, float volume, bool loop = false)
        {
            if (!soundEnabled || clip == null)
                return null;

            // A paused source also reports isPlaying as false. Reusing it while paused would cut
            // off a sound waiting to resume, so a new source is added instead. For example, with
            // one source paused mid-clip, the next Play gets a second source.
            AudioSource source = paused ? null : sources.Find(s => s != null && !s.isPlaying);
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
                sources.Add(source);
            }
            source.clip = clip;
            source.volume = volume;
            source.loop = loop;
            source.Play();
            return source;
        }

        public void Pause()
        {
            paused = true;
            // Only sources playing at the moment are paused, so sources that had already finished
            // stay stopped after Resume.
            foreach (var source in sources)
            {
                if (source != null && source.isPlaying)
                    source.Pause();
            }
        }

        public void Resume()
        {
            paused = false;
            foreach (var source in sources)
            {
                if (source != null)
                    source.UnPause();
            }
        }

        public void Stop()
        {
            foreach (var source in sources)
            {
                if (source != null)
                    source.Stop();
            }
        }

        /// <summary>
        /// The clip is kept even when music is off, so switching music on starts it.
        /// </summary>
        public AudioSource PlayBackgroundMusic(AudioClip clip, float volume, bool loop = true)
        {
            AudioSource source = Background;
            source.clip = clip;
            source.volume = volume;
            source.loop = loop;
            // A new clip cancels an earlier background pause, so the musicEnabled setter may
            // restart it later.
            pausedBackground = false;
            if (musicEnabled && clip != null)
                source.Play();
            else
                source.Stop();
            return source;
        }

        public void PauseBackgroundMusic()
        {
            pausedBackground = true;
            Background.Pause();
        }

        public void ResumeBackgroundMusic()
        {
            pausedBackground = false;
            // With music off nothing resumes here. Since pausedBackground is now false, switching
            // music on later plays the kept clip from the musicEnabled setter.
            if (musicEnabled && Background.clip != null)
                Background.UnPause();
        }

        public void StopBackgroundMusic()
        {
            pausedBackground = false;
            Background.Stop();
            // With no clip left, switching music on again starts nothing.
            Background.clip = null;
        }
    }
}
