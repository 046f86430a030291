/*
 * Sends isFalse on entry while any button touch is in process or the parental gate is showing,
 * otherwise isTrue, then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RM_CheckCountTouchInProcess : FsmStateAction
    {
        public FsmEvent isTrue;

        public FsmEvent isFalse;

        public override void OnEnter()
        {
            if (ButtonWidget.countTouchInProcess > 0 || GlobalSingletonBehaviour<AppState>.instance.isShowParentalGate)
            {
                base.Fsm.Event(isFalse);
            }
            else
            {
                base.Fsm.Event(isTrue);
            }
            base.Finish();
        }
    }
}
