// Stand-in for PlayMaker's Fsm, FsmState and FsmTransition: states of actions, event transitions, delayed events and broadcast; built in code by the host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace HutongGames.PlayMaker
{
    public class Fsm
    {
        /// <summary>
        /// The limit is fixed at 1000 here, while PlayMaker uses 1000 only as a default that each
        /// FSM can override in its inspector.
        /// </summary>
        private const int MaxLoopCount = 1000;
        private readonly List<FsmState> states = new List<FsmState>();
        private readonly List<FsmTransition> globalTransitions = new List<FsmTransition>();
        private readonly List<DelayedEvent> delayedEvents = new List<DelayedEvent>();
        private int stateVersion, loopCount;
        private bool running, finishedSent;

        public Fsm() { Name = "FSM"; Variables = new FsmVariables(); }
        internal Fsm(MonoBehaviour owner) : this() { Owner = owner; }

        public string Name { get; set; }
        public MonoBehaviour Owner { get; private set; }
        public GameObject GameObject { get { return Owner != null ? Owner.gameObject : null; } }
        public string OwnerName { get { return Owner != null ? Owner.gameObject.name : ""; } }
        public FsmVariables Variables { get; private set; }
        public string StartState { get; set; }
        public FsmState ActiveState { get; private set; }
        public string ActiveStateName { get { return ActiveState != null ? ActiveState.Name : ""; } }

        /// <summary>Stand-in only: adds a state holding these actions (the first state added is the start state unless StartState is set).</summary>
        public FsmState AddState(string name, params FsmStateAction[] actions)
        {
            var state = new FsmState(name);
            states.Add(state);
            if (StartState == null) StartState = name;
            foreach (var action in actions) Add(state, action);
            return state;
        }

        /// <summary>Stand-in only: a transition taken from any state when the event fires.</summary>
        public void AddGlobalTransition(string eventName, string toState) { globalTransitions.Add(new FsmTransition(eventName, toState)); }

        private void Add(FsmState state, FsmStateAction action)
        {
            action.Fsm = this;
            action.State = state;
            state.actions.Add(action);
            ActionData.Prepare(action, this);
        }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null) return null;
            return ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject.Value;
        }

        public void Event(string fsmEventName)
        {
            if (!string.IsNullOrEmpty(fsmEventName)) Event(FsmEvent.GetFsmEvent(fsmEventName));
        }

        /// <summary>Takes the active state's transition for the event, else a global one; an event with no transition does nothing.</summary>
        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent == null || !running || ActiveState == null) return;
            var transition = ActiveState.transitions.FirstOrDefault(t => t.EventName == fsmEvent.Name)
                ?? globalTransitions.FirstOrDefault(t => t.EventName == fsmEvent.Name);
            if (transition == null) return;
            var to = states.FirstOrDefault(s => s.Name == transition.ToState);
            if (to == null) Debug.LogError(OwnerName + " : " + Name + " : Missing state: " + transition.ToState);
            else SwitchState(to);
        }

        public void Event(FsmEventTarget eventTarget, FsmEvent fsmEvent)
        {
            if (fsmEvent == null) return;
            var kind = eventTarget == null ? FsmEventTarget.EventTarget.Self : eventTarget.target;
            // Only the five targets below are handled, and any other target value does nothing
            // here, whereas PlayMaker can also send an event to a host FSM or to sub-FSMs.
            switch (kind)
            {
                case FsmEventTarget.EventTarget.Self:
                    Event(fsmEvent);
                    break;
                case FsmEventTarget.EventTarget.GameObject:
                case FsmEventTarget.EventTarget.GameObjectFSM:
                    var go = GetOwnerDefaultTarget(eventTarget.gameObject);
                    if (go == null) return;
                    var fsms = eventTarget.sendToChildren.Value ? go.GetComponentsInChildren<PlayMakerFSM>() : go.GetComponents<PlayMakerFSM>();
                    foreach (var fsm in fsms)
                        if ((kind == FsmEventTarget.EventTarget.GameObject || fsm.FsmName == eventTarget.fsmName.Value)
                            && !(eventTarget.excludeSelf.Value && fsm.Fsm == this))
                            fsm.Fsm.Event(fsmEvent);
                    break;
                case FsmEventTarget.EventTarget.FSMComponent:
                    if (eventTarget.fsmComponent != null) eventTarget.fsmComponent.Fsm.Event(fsmEvent);
                    break;
                case FsmEventTarget.EventTarget.BroadcastAll:
                    BroadcastEvent(fsmEvent, eventTarget.excludeSelf.Value);
                    break;
            }
        }

        public void BroadcastEvent(string fsmEventName)
        {
            if (!string.IsNullOrEmpty(fsmEventName)) BroadcastEvent(FsmEvent.GetFsmEvent(fsmEventName));
        }

        public void BroadcastEvent(FsmEvent fsmEvent, bool excludeSelf = false)
        {
            foreach (var fsm in Object.FindObjectsOfType<PlayMakerFSM>())
                if (!(excludeSelf && fsm.Fsm == this)) fsm.Fsm.Event(fsmEvent);
        }

        public DelayedEvent DelayedEvent(FsmEventTarget eventTarget, FsmEvent fsmEvent, float delay)
        {
            var delayed = new DelayedEvent(eventTarget, fsmEvent, delay);
            delayedEvents.Add(delayed);
            return delayed;
        }

        internal void Start()
        {
            foreach (var state in states)
                foreach (var action in state.actions)
                    ActionData.Prepare(action, this);
            running = true;
            delayedEvents.Clear();
            var start = states.FirstOrDefault(s => s.Name == StartState) ?? states.FirstOrDefault();
            if (start != null) SwitchState(start);
        }

        internal void Stop()
        {
            running = false;
            ActiveState = null;
            stateVersion++;
            delayedEvents.Clear();
        }

        internal void Update()
        {
            loopCount = 0;
            foreach (var delayed in delayedEvents.ToArray())
            {
                if (!running) return;
                if (Time.timeAsDouble + 1e-6 < delayed.due) continue;
                delayedEvents.Remove(delayed);
                delayed.sent = true;
                Event(delayed.target, delayed.fsmEvent);
            }
            RunActions(a => a.OnUpdate());
        }

        internal void LateUpdate() { RunActions(a => a.OnLateUpdate()); }

        private void RunActions(Action<FsmStateAction> call)
        {
            var state = ActiveState;
            if (!running || state == null) return;
            var version = stateVersion;
            foreach (var action in state.actions.ToArray())
            {
                if (!action.Active) continue;
                call(action);
                if (version != stateVersion) return;
            }
            CheckFinished(version);
        }

        private void SwitchState(FsmState to)
        {
            if (++loopCount > MaxLoopCount)
            {
                Debug.LogError(OwnerName + " : " + Name + " : Loop count exceeded maximum: " + MaxLoopCount);
                Stop();
                return;
            }
            var from = ActiveState;
            stateVersion++;
            ActiveState = null;
            if (from != null)
                foreach (var action in from.actions.ToArray())
                    if (action.Entered)
                    {
                        action.Active = action.Entered = false;
                        action.OnExit();
                    }
            if (!running) return;
            ActiveState = to;
            finishedSent = false;
            var version = stateVersion;
            foreach (var action in to.actions)
            {
                action.Entered = action.Finished = false;
                action.Active = action.Enabled;
            }
            foreach (var action in to.actions.ToArray())
            {
                if (!action.Enabled) continue;
                action.Entered = true;
                action.OnEnter();
                if (version != stateVersion) return;
            }
            CheckFinished(version);
        }

        private void CheckFinished(int version)
        {
            if (version != stateVersion || finishedSent || ActiveState == null || ActiveState.actions.Any(a => a.Active)) return;
            finishedSent = true;
            Event(FsmEvent.Finished);
        }

        /// <summary>A copy of this FSM for another owner: its variables (current values), states and actions, object references passed through map.</summary>
        internal Fsm CopyFor(MonoBehaviour owner, Func<Object, Object> map)
        {
            var copy = new Fsm(owner) { Name = Name, StartState = StartState };
            foreach (var v in Variables.All) copy.Variables.Add(v.Copy(map));
            copy.globalTransitions.AddRange(globalTransitions);
            foreach (var state in states)
            {
                var s = new FsmState(state.Name);
                s.transitions.AddRange(state.transitions);
                copy.states.Add(s);
                foreach (var action in state.actions) copy.Add(s, ActionData.Copy(action, copy, map));
            }
            return copy;
        }
    }

    public class FsmState
    {
        internal readonly List<FsmStateAction> actions = new List<FsmStateAction>();
        internal readonly List<FsmTransition> transitions = new List<FsmTransition>();

        internal FsmState(string name) { Name = name; }

        public string Name { get; private set; }

        /// <summary>Stand-in only: when the event fires in this state, the FSM goes to toState.</summary>
        public FsmState AddTransition(string eventName, string toState)
        {
            transitions.Add(new FsmTransition(eventName, toState));
            return this;
        }
    }

    public class FsmTransition
    {
        internal FsmTransition(string eventName, string toState) { EventName = eventName; ToState = toState; }

        public string EventName { get; private set; }
        public string ToState { get; private set; }
    }
}
