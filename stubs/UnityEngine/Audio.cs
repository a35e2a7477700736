// Stand-in of the Unity engine (UnityEngine): AudioSource and AudioClip; nothing is heard, the playing state is kept.
using System;

namespace UnityEngine
{
    /// A named placeholder clip; its length (default 1 s) can be set by the player.
    public sealed class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    /// Keeps its settings and playing state; a non-looping clip stops after clip.length seconds (real time, as Unity's audio ignores timeScale).
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        [NonSerialized] bool playing, paused;
        [NonSerialized] float position;
        [NonSerialized] AudioClip oneShot;

        public bool isPlaying => playing;
        public float time { get => position; set => position = value; }

        /// Starts the clip from the beginning, or resumes it after Pause.
        public void Play()
        {
            if (clip == null) return;
            if (!paused) position = 0f;
            playing = true;
            paused = false;
        }
        public void Stop() { playing = paused = false; position = 0f; }
        public void Pause() { if (playing) { playing = false; paused = true; } }
        /// Recorded only; does not change isPlaying.
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => oneShot = clip;

        internal void Advance(float dt)
        {
            if (!playing || destroyed) return;
            position += dt;
            if (clip.length <= 0f || position < clip.length) return;
            if (loop) position %= clip.length; else Stop();
        }

        internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void EngineDisable() => Stop();
    }
}
