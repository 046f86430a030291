// Stand-in for PlayMaker's PlayMakerFSM component: owns an Fsm, starts it on Start and runs it each frame.
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;
using Object = UnityEngine.Object;

public class PlayMakerFSM : MonoBehaviour
{
    // Instantiate copies these fields; a copied Fsm still belongs to the original, and the Fsm getter then takes its own copy.
    [SerializeField] private Fsm fsm;
    [SerializeField] private FsmTemplate fsmTemplate;
    private bool started;

    public PlayMakerFSM() { fsm = new Fsm(this); }

    public Fsm Fsm
    {
        get
        {
            if (!ReferenceEquals(fsm.Owner, this)) fsm = fsm.CopyFor(this, HierarchyMap(fsm.GameObject, gameObject));
            return fsm;
        }
    }

    public string FsmName { get { return Fsm.Name; } set { Fsm.Name = value; } }
    public FsmVariables FsmVariables { get { return Fsm.Variables; } }
    public FsmTemplate FsmTemplate { get { return fsmTemplate; } }

    /// <summary>Replaces the FSM with a copy of the template's (keeping this FSM's name); a running FSM restarts with it.</summary>
    public void SetFsmTemplate(FsmTemplate template)
    {
        var name = FsmName;
        if (started) Fsm.Stop();
        fsmTemplate = template;
        fsm = template != null ? template.fsm.CopyFor(this, o => o) : new Fsm(this);
        fsm.Name = name;
        if (started && isActiveAndEnabled) fsm.Start();
    }

    public void SendEvent(string eventName) { Fsm.Event(eventName); }

    /// <summary>Sends the event to every FSM in the scene.</summary>
    public static void BroadcastEvent(string fsmEventName)
    {
        if (string.IsNullOrEmpty(fsmEventName)) return;
        var fsmEvent = FsmEvent.GetFsmEvent(fsmEventName);
        foreach (var fsm in FindObjectsOfType<PlayMakerFSM>()) fsm.Fsm.Event(fsmEvent);
    }

    private void Awake() { _ = Fsm; }

    private void Start()
    {
        started = true;
        Fsm.Start();
    }

    // As PlayMaker's default "Reset On Disable": a disabled FSM stops and starts again from its start state when enabled.
    private void OnEnable() { if (started) Fsm.Start(); }
    private void OnDisable() { if (started) Fsm.Stop(); }
    private void Update() { Fsm.Update(); }
    private void LateUpdate() { Fsm.LateUpdate(); }

    // Instantiate points references inside the copied hierarchy at the copies: found by the same child path under the instantiated root.
    private static Func<Object, Object> HierarchyMap(GameObject original, GameObject copy)
    {
        Transform from = original != null ? original.transform : null, to = copy.transform;
        while (from != null && to != null && to.name != from.name + "(Clone)")
        {
            from = from.parent;
            to = to.parent;
        }
        if (from == null || to == null) return o => o;
        return o =>
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            if (go == null || !go.transform.IsChildOf(from)) return o;
            var path = new List<int>();
            for (var t = go.transform; t != from; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            var target = to;
            foreach (var i in path)
            {
                if (i >= target.childCount) return o;
                target = target.GetChild(i);
            }
            if (o is GameObject) return target.gameObject;
            var index = Array.IndexOf(go.GetComponents(o.GetType()), o);
            var candidates = target.gameObject.GetComponents(o.GetType());
            return index >= 0 && index < candidates.Length ? candidates[index] : o;
        };
    }
}
