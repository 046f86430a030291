// Stand-in for PlayMaker's FsmStateAction and its helpers (ComponentAction<T>, ActionHelpers, FsmTime): the base of every action that a state runs.
using System.Collections;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        protected FsmStateAction() { Enabled = true; }

        public Fsm Fsm { get; set; }
        public FsmState State { get; set; }
        public GameObject Owner { get { return Fsm != null ? Fsm.GameObject : null; } }
        public bool Enabled { get; set; }
        public bool Active { get; internal set; }
        internal bool Entered { get; set; }
        public bool Finished { get; internal set; }

        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnLateUpdate() { }
        public virtual void OnExit() { }
        public virtual string ErrorCheck() { return string.Empty; }

        /// <summary>The action is done: it gets no more updates, and the state finishes when all its actions have.</summary>
        public void Finish()
        {
            Active = false;
            Finished = true;
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Fsm.Owner.StartCoroutine(routine); }
        public void StopCoroutine(Coroutine routine) { Fsm.Owner.StopCoroutine(routine); }

        public void LogWarning(string text) { Debug.LogWarning(Context() + text); }
        public void LogError(string text) { Debug.LogError(Context() + text); }

        private string Context()
        {
            var where = Fsm == null ? "" : Fsm.OwnerName + " : " + Fsm.Name + " : " + (State != null ? State.Name + " : " : "");
            return where + GetType().Name + " : ";
        }
    }

    public abstract class ComponentAction<T> : FsmStateAction where T : Component { }

    public static class ActionHelpers
    {
        /// <summary>An index picked at random in proportion to the weights; -1 when they add up to nothing.</summary>
        public static int GetRandomWeightedIndex(FsmFloat[] weights)
        {
            var total = 0f;
            foreach (var w in weights) total += w.Value;
            var pick = Random.Range(0f, total);
            for (var i = 0; i < weights.Length; i++)
            {
                if (weights[i].Value > 0f && pick <= weights[i].Value) return i;
                pick -= weights[i].Value;
            }
            return -1;
        }
    }

    public static class FsmTime
    {
        public static float RealtimeSinceStartup { get { return Time.realtimeSinceStartup; } }
    }
}
