// Stand-in for the Unity engine (not Unity): AudioClip, AudioSource, AudioListener; no sound output, plays are recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length;
        public AudioClip() { }
        public AudioClip(string name, float length = 0f) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, playOnAwake = true;

        /// <summary>Every clip this source played (Play and PlayOneShot), oldest first; for the host and tests.</summary>
        [NonSerialized] public List<AudioClip> played = new List<AudioClip>();
        /// <summary>Every clip any source played, oldest first.</summary>
        public static readonly List<AudioClip> allPlayed = new List<AudioClip>();
        [NonSerialized] bool playing;
        [NonSerialized] float playStart;

        /// <summary>True after Play until Stop, or until the clip's length has passed when not looping.</summary>
        public bool isPlaying => playing && isActiveAndEnabled && clip != null && (loop || Time.time - playStart < clip.length);

        public void Play()
        {
            if (!isActiveAndEnabled) return;
            playing = true; playStart = Time.time;
            Record(clip);
        }
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null && isActiveAndEnabled) Record(clip); }

        void Record(AudioClip c)
        {
            if (c == null) return;
            played.Add(c); allPlayed.Add(c);
        }

        protected internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }
        protected internal override void EngineDisable() => playing = false;
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}
