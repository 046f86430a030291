/*
 * PlayMaker action that sends OnTrueEvent when the remote IsRewardForm setting equals 1, sends
 * OnFalseEvent for any other value, and finishes in the same frame.
 */
using HutongGames.PlayMaker.Actions._PLAYMAKER_ACTIONS;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions._PLAYMAKER_ACTIONS
{
    [ActionCategory("V.V.V")]
    public class CheckForShowRewardForm : FsmStateAction
    {
        public FsmEvent OnTrueEvent;
        public FsmEvent OnFalseEvent;

        public override void OnEnter()
        {
            if (FFAdSettings.IsRewardForm==1)
            {
                Fsm.Event(OnTrueEvent);
                Finish();
            }
            else
            {
                Fsm.Event(OnFalseEvent);
                Finish();
            }
        }
    }
}
