/*
 * Groups audio clips into one playable action, played in turn, all at once, or one at random, or
 * sent to the background music player. Playing clips through Audio.PlayClip keeps the returned
 * AudioSources, so Stop can halt them along with any running play-in-turn coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Lorvizo.Audio;

using UnityEngine;

[Serializable]
public class AudioAction
{
    public enum PlayType
    {
        /// <summary>
        /// Поочередно
        /// </summary>
        InTurn,
        /// <summary>
        /// Все вместе
        /// </summary>
        AllInOnce,
        /// <summary>
        /// Случайный
        /// </summary>
        Random
    }

    public List<AudioActionClip> clips = new List<AudioActionClip>();

    public bool isBackground = false;

    public PlayType playType = PlayType.InTurn;

    /// <summary>
    /// Sources pile up across calls to InvokeAction until Stop clears them.
    /// </summary>
    private List<AudioSource> sources = new List<AudioSource>();
    private IEnumerator _coroutine;

    /// <summary>
    /// Returns itself so a caller can keep the action and later stop it.
    /// </summary>
    public AudioAction InvokeAction()
    {
        // A background action ignores playType and hands one random clip, as a one-element array,
        // to the music player.
        if (isBackground)
        {
            var clip = clips[UnityEngine.Random.Range(0, clips.Count)];
            Audio.PlayBackgroundMusicRandom(new AudioClip[] { clip.clip });
            return this;
        }

        switch (playType)
        {
            case PlayType.InTurn:
                {
                    PlayInTurn();
                    break;
                }
            case PlayType.AllInOnce:
                {
                    clips.ForEach(aac =>
                    {
                        sources.Add(Audio.PlayClip(aac.clip, aac.volume, aac.loop));
                    });
                    break;
                }
            case PlayType.Random:
                {
                    var val = clips[UnityEngine.Random.Range(0, clips.Count)];
                    sources.Add(Audio.PlayClip(val.clip, val.volume, val.loop));
                    break;
                }
        }

        return this;
    }

    public AudioAction StopAndPlay()
    {
        Stop();
        return InvokeAction();
    }

    public void Stop()
    {
        if(_coroutine != null)
        {
            AudioManager.instance.StopCoroutine(_coroutine);
            _coroutine = null;
        }

        foreach (var item in sources)
        {
            if (item != null)
                item.Stop();
        }

        sources.Clear();
    }

    /// <summary>
    /// The coroutine runs on AudioManager.instance because this class is not a MonoBehaviour.
    /// Keeping it in _coroutine lets Stop cancel it.
    /// </summary>
    private void PlayInTurn()
    {
        _coroutine = CoroutinePlay();
        AudioManager.instance.StartCoroutine(_coroutine);
    }

    IEnumerator CoroutinePlay()
    {
        // Plays a copy of the list, so removing finished clips leaves clips untouched.
        var clipsTemp = new List<AudioActionClip>();
        clipsTemp.AddRange(clips.ToArray());
        while (clipsTemp.Count > 0)
        {
            var source = Audio.PlayClip(clipsTemp[0].clip, clipsTemp[0].volume, clipsTemp[0].loop);
            // A clip that gets no AudioSource is skipped at once, without waiting.
            if (source == null)
            {
                clipsTemp.RemoveAt(0);
                continue;
            }
            sources.Add(source);

            // Waits frame by frame until the source stops, so the next clip starts only
            // afterwards; a looping clip holds the sequence on itself.
            while (source.isPlaying)
            {
                yield return null;
            }


            clipsTemp.RemoveAt(0);
        }
    }

    public AudioAction Clone()
    {
        var newAction = new AudioAction();
        // The new list holds the same AudioActionClip objects, while sources and the coroutine
        // start empty.
        newAction.clips.AddRange(this.clips.ToArray());
        newAction.isBackground = this.isBackground;
        newAction.playType = this.playType;

        return newAction;
    }
}
[Serializable]
public class AudioActionClip
{
    public AudioClip clip;
    public bool loop;
    [Range(0, 1)]
    public float volume = 1;
}
