// Stand-in for PlayMaker's events and targets: FsmEvent (by name), FsmEventTarget, FsmOwnerDefault and DelayedEvent.
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmEvent
    {
        private static readonly Dictionary<string, FsmEvent> events = new Dictionary<string, FsmEvent>();

        /// <summary>
        /// The constructor is private here, so every event comes from GetFsmEvent and is shared by
        /// name; PlayMaker's FsmEvent also has a public constructor.
        /// </summary>
        private FsmEvent(string name) { Name = name ?? ""; }

        public string Name { get; set; }

        public static FsmEvent Finished { get { return GetFsmEvent("FINISHED"); } }

        /// <summary>The event with this name, created on first use.</summary>
        public static FsmEvent GetFsmEvent(string name)
        {
            if (!events.TryGetValue(name, out var e)) events[name] = e = new FsmEvent(name);
            return e;
        }

        public static bool IsNullOrEmpty(FsmEvent fsmEvent) { return fsmEvent == null || string.IsNullOrEmpty(fsmEvent.Name); }

        public override string ToString() { return Name; }
    }

    public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

    public class FsmOwnerDefault
    {
        public FsmOwnerDefault() { GameObject = new FsmGameObject(); }

        public OwnerDefaultOption OwnerOption { get; set; }
        public FsmGameObject GameObject { get; set; }
    }

    public class FsmEventTarget
    {
        public enum EventTarget { Self, GameObject, GameObjectFSM, FSMComponent, BroadcastAll }

        public EventTarget target;
        public FsmBool excludeSelf = new FsmBool();
        public FsmOwnerDefault gameObject = new FsmOwnerDefault();
        public FsmString fsmName = new FsmString();
        public FsmBool sendToChildren = new FsmBool();
        public PlayMakerFSM fsmComponent;
    }

    /// <summary>An event that an FSM sends to a target after a delay (scaled time), checked each frame by the sending FSM.</summary>
    public class DelayedEvent
    {
        internal readonly FsmEventTarget target;
        internal readonly FsmEvent fsmEvent;
        internal readonly double due;
        internal bool sent;

        internal DelayedEvent(FsmEventTarget target, FsmEvent fsmEvent, float delay)
        {
            this.target = target;
            this.fsmEvent = fsmEvent;
            due = Time.timeAsDouble + delay;
        }

        public static bool WasSent(DelayedEvent delayedEvent) { return delayedEvent == null || delayedEvent.sent; }
    }
}
