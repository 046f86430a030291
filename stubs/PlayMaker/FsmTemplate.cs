// Stand-in for PlayMaker's FsmTemplate asset: an FSM design that PlayMakerFSM.SetFsmTemplate copies into a component.
using HutongGames.PlayMaker;
using UnityEngine;

public class FsmTemplate : ScriptableObject
{
    /// <summary>The template's FSM; the host builds it in code (AddState, Variables.Add) as the editor would.</summary>
    public Fsm fsm = new Fsm();
}
