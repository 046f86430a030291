/*
 * PlayMaker action that, on entering its state, sets the test premium flag, removes all active
 * cross-promotion icons, broadcasts the NBO restart event to every FSM, then finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using RENNOVIA.Services.CrossPromotion;

namespace Assets.Scripts._GAMES_SCTIPTS.V.V.V
{
    [ActionCategory("V.V.V")]
    public class VV_TmpTestPremium : FsmStateAction
    {
        public override void OnEnter()
        {
            FFAdSettings.TestIsPremium = true;
            GlobalSingletonBehaviour<CrossManager>.instance.RemoveAllActiveIcons();
            PlayMakerFSM.BroadcastEvent("Total/NBORestart");
            Finish();
        }
    }
}
