// Stand-in for UnityEngine.AudioClip and AudioSource: no sound; a source plays its clip for clip.length seconds of unscaled time (faster or slower with pitch), or on and on when looping, stops when disabled and plays on enable when playOnAwake is set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Linear = 1 }

    public sealed class AudioClip : Object
    {
        [SerializeField] private int _samples, _frequency = 44100;

        private AudioClip() { }

        public float length { get { return _frequency > 0 ? (float)_samples / _frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0 || frequency <= 0) throw new ArgumentException("Number of channels and frequency must be greater than 0.");
            return new AudioClip { name = name, _samples = lengthSamples, _frequency = frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> sources = new List<AudioSource>();

        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _pitch = 1f;
        [SerializeField] private bool _playOnAwake = true;
        private bool playing, wasActive;
        private double startClock;
        private float startTime;

        static AudioSource()
        {
            EngineHost.FrameStarting += () => { foreach (var s in sources.ToArray()) s.Sync(); };
            EngineHost.Resetting += () => sources.Clear();
        }

        private AudioSource() { sources.Add(this); }

        private static double Clock { get { return Time.unscaledTimeAsDouble; } }

        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float maxDistance { get; set; } = 500f;

        // Setters see the enabled state first, so a source added and then given a clip does not start by itself.
        public bool playOnAwake { get { return _playOnAwake; } set { Sync(); _playOnAwake = value; } }

        // A new clip stops what was playing.
        public AudioClip clip
        {
            get { return _clip; }
            set { Sync(); if (value != _clip) { Stop(); _clip = value; } }
        }

        public float pitch
        {
            get { return _pitch; }
            set { Sync(); startTime = Position(); startClock = Clock; _pitch = value; }
        }

        public bool isPlaying { get { Sync(); return playing; } }

        // From the start, also when already playing.
        public void Play()
        {
            Sync();
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (_clip == null) return;
            playing = true;
            startTime = 0f;
            startClock = Clock;
        }

        public void Stop() { playing = false; startTime = 0f; }

        // Seconds into the clip.
        private float Position() { return playing ? startTime + (float)(Clock - startClock) * Math.Abs(_pitch) : startTime; }

        // Follows the enabled state as the engine does: disabling stops, enabling plays when playOnAwake is set; a clip that ran out stops.
        private void Sync()
        {
            if (destroyed) { sources.Remove(this); return; }
            var active = isActiveAndEnabled;
            if (active != wasActive)
            {
                wasActive = active;
                if (!active) Stop();
                else if (_playOnAwake && _clip != null) Play();
            }
            if (playing && !loop && (_clip == null || Position() >= _clip.length)) Stop();
        }
    }
}
