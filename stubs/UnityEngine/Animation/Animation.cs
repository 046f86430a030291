// Stand-in for UnityEngine's legacy Animation: clips by name with their states; a playing state's time runs with Time.deltaTime times its speed each frame and it ends or loops by its WrapMode. Clips carry no curves here, so nothing is posed.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public sealed class AnimationEvent
    {
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        /// <summary>Seconds the clip lasts. The engine takes it from the clip's curves, which are not here: the host sets it (stand-in only).</summary>
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }

        // The state's own mode, else the clip's, else Once.
        internal WrapMode mode { get { return wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode != WrapMode.Default ? clip.wrapMode : WrapMode.Once; } }

        // Stopping also rewinds.
        internal void Stop() { enabled = false; time = 0f; }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        private static readonly List<Animation> animations = new List<Animation>();

        [SerializeField] private AnimationClip _clip;
        [SerializeField] private List<AnimationClip> _clips = new List<AnimationClip>();
        [SerializeField] private List<string> _names = new List<string>();
        [SerializeField] private bool _playAutomatically = true;
        [SerializeField] private WrapMode _wrapMode;
        private List<AnimationState> _states;
        private bool wasActive;

        static Animation()
        {
            EngineHost.FrameStarting += () => { foreach (var a in animations.ToArray()) a.Tick(); };
            EngineHost.Resetting += () => animations.Clear();
        }

        private Animation() { animations.Add(this); }

        // Built from the clips the first time they are needed (also in a copy made by Instantiate).
        private List<AnimationState> states
        {
            get
            {
                if (_states == null)
                {
                    _states = new List<AnimationState>();
                    // A prefab names its clips alone: the default clip is among them, each under its own name.
                    if (_clip != null && !_clips.Contains(_clip)) _clips.Add(_clip);
                    while (_names.Count < _clips.Count) _names.Add(_clips[_names.Count].name);
                    for (var i = 0; i < _clips.Count; i++) _states.Add(new AnimationState(_clips[i], _names[i]) { wrapMode = _wrapMode });
                }
                return _states;
            }
        }

        // The default clip, played by Play() and on enable when playAutomatically is set. Setters see the enabled state first, so a component added and then given a clip does not start by itself.
        public AnimationClip clip { get { return _clip; } set { Sync(); _clip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); } }
        public bool playAutomatically { get { return _playAutomatically; } set { Sync(); _playAutomatically = value; } }

        // Setting it sets the mode of every state.
        public WrapMode wrapMode
        {
            get { return _wrapMode; }
            set { _wrapMode = value; foreach (var s in states) s.wrapMode = value; }
        }

        public bool isPlaying { get { Sync(); return states.Any(s => s.enabled); } }

        public AnimationState this[string name] { get { return GetState(name); } }

        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

        public int GetClipCount() { return states.Count; }

        public AnimationClip GetClip(string name) { var s = GetState(name); return s == null ? null : s.clip; }

        // A clip added under a name in use replaces the old one.
        public void AddClip(AnimationClip clip, string newName)
        {
            Sync();
            if (clip == null) { Debug.LogError("AddClip: the clip is null"); return; }
            var i = states.FindIndex(s => s.name == newName);
            if (i >= 0) { states.RemoveAt(i); _clips.RemoveAt(i); _names.RemoveAt(i); }
            _clips.Add(clip);
            _names.Add(newName);
            states.Add(new AnimationState(clip, newName) { wrapMode = _wrapMode });
        }

        public bool IsPlaying(string name) { Sync(); var s = GetState(name); return s != null && s.enabled; }

        public bool Play() { return _clip != null && Play(_clip.name); }

        // A state already playing goes on from where it is; the others stop.
        public bool Play(string animation)
        {
            Sync();
            var state = GetState(animation);
            if (state == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            if (!isActiveAndEnabled) return false;
            foreach (var s in states) if (s != state) s.Stop();
            state.enabled = true;
            return true;
        }

        public void Stop() { foreach (var s in states) s.Stop(); }
        public void Stop(string name) { var s = GetState(name); if (s != null) s.Stop(); }

        // Would pose the object at the states' times; the clips have no curves here, so it only brings the play state up to date.
        public void Sample() { Sync(); }

        private AnimationState GetState(string name) { return states.FirstOrDefault(s => s.name == name); }

        // Disabling stops every state; enabling plays the default clip when playAutomatically is set.
        private void Sync()
        {
            if (destroyed) { animations.Remove(this); return; }
            var active = isActiveAndEnabled;
            if (active == wasActive) return;
            wasActive = active;
            if (!active) Stop();
            else if (_playAutomatically && _clip != null) Play();
        }

        // Once (and Default) ends the state at the clip's end (or start, played backwards); Loop goes on.
        private void Tick()
        {
            Sync();
            if (!wasActive) return;
            foreach (var s in states)
            {
                if (!s.enabled) continue;
                s.time += Time.deltaTime * s.speed;
                if (s.mode == WrapMode.Once && (s.speed >= 0f ? s.time >= s.length : s.time <= 0f)) s.Stop();
            }
        }
    }
}
