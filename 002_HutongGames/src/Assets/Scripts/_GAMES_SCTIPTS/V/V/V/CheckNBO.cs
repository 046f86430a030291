/*
 * Reports premium status as a PlayMaker event: OnNBOEnable when FFAdSettings reports premium,
 * OnNBODisable otherwise, logging the result either way.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace Assets.Scripts._GAMES_SCTIPTS.V.V.V
{
    [ActionCategory("V.V.V")]
    public class CheckNBO : FsmStateAction
    {
        public FsmEvent OnNBOEnable;
        public FsmEvent OnNBODisable;

        public override void OnEnter()
        {
            if (FFAdSettings.IsPremium())
            {
                Debug.Log("[NBO] IsPremium = true");
                if (OnNBOEnable == null)
                {
                    Finish();
                    return;
                }
                // Finish is not called after sending the event; the state finishes here only when
                // the matching event is unset.
                Fsm.Event(OnNBOEnable);
            }
            else
            {
                Debug.Log("[NBO] IsPremium = false");
                if (OnNBODisable == null)
                {
                    Finish();
                    return;
                }
                Fsm.Event(OnNBODisable);
            }
        }
    }
}
