// Stand-in for UnityEngine.Animator: parameters and the current state of a controller whose states and transitions (by trigger, or at a state's end) the host builds in code; the state's time runs each frame; nothing is posed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal class State { public string name; public float length; public bool loop; }
        internal class Transition { public string from, to, trigger; }

        internal readonly List<State> states = new List<State>();
        internal readonly List<Transition> transitions = new List<Transition>();

        /// <summary>Stand-in only: adds a state (the first added is the default one) lasting length seconds.</summary>
        public void AddState(string name, float length, bool loop = false) { states.Add(new State { name = name, length = length, loop = loop }); }

        /// <summary>Stand-in only: a transition taken when the trigger is set, or, with no trigger, when the state has played to its end.</summary>
        public void AddTransition(string from, string to, string trigger = null) { transitions.Add(new Transition { from = from, to = to, trigger = trigger }); }

        internal State Find(string name) { return states.FirstOrDefault(s => s.name == name); }
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public bool IsName(string name) { return name == this.name || name == "Base Layer." + this.name; }
    }

    public class Animator : Behaviour
    {
        private static readonly List<Animator> animators = new List<Animator>();

        [SerializeField] private RuntimeAnimatorController _controller;
        private readonly HashSet<string> triggers = new HashSet<string>();
        private RuntimeAnimatorController.State current;
        private float time;
        private bool wasActive;

        static Animator()
        {
            EngineHost.FrameStarting += () => { foreach (var a in animators.ToArray()) a.Tick(); };
            EngineHost.Resetting += () => animators.Clear();
        }

        protected Animator() { animators.Add(this); }

        public RuntimeAnimatorController runtimeAnimatorController { get { return _controller; } set { _controller = value; current = null; } }
        public bool applyRootMotion { get; set; }

        // Set until a transition uses it.
        public void SetTrigger(string name) { triggers.Add(name); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            if (current == null) return new AnimatorStateInfo();
            return new AnimatorStateInfo { name = current.name };
        }

        private void Enter(RuntimeAnimatorController.State s) { current = s; time = 0f; }

        // A disabled animator starts again from the default state when enabled.
        private void Sync()
        {
            if (destroyed) { animators.Remove(this); return; }
            var active = isActiveAndEnabled;
            if (active != wasActive) { wasActive = active; current = null; }
            if (active && current == null && _controller != null && _controller.states.Count > 0) Enter(_controller.states[0]);
        }

        private void Tick()
        {
            Sync();
            if (!wasActive || current == null) return;
            time += Time.deltaTime;
            foreach (var t in _controller.transitions.Where(t => t.from == current.name))
            {
                var ended = !current.loop && time >= current.length;
                if (t.trigger != null ? triggers.Remove(t.trigger) : ended)
                {
                    var next = _controller.Find(t.to);
                    if (next != null) { Enter(next); break; }
                }
            }
        }
    }
}
