/*
 * Calls FFAdvController.RewardedAction when the state is entered, then finishes at once so the FSM
 * can move on.
 */
using UnityEngine;
using UnityEngine.UI;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

namespace HutongGames.PlayMaker.Actions{
		public class AN_SimulateRewardedADS : FsmStateAction{

                public override void OnEnter(){

                        FFAdvController.RewardedAction ();
			
				Finish();
			
		}

               
	}
}
