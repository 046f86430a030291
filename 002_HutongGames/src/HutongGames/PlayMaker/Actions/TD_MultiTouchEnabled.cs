/*
 * On state entry, sets the global Input.multiTouchEnabled flag from the FSM variable, then
 * finishes; the variable defaults to false.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("BabyWizard")]
	[Tooltip("Input.multiTouchEnabled")]
	public class TD_MultiTouchEnabled : FsmStateAction
	{
		public FsmBool multiTouchEnabled = false;

		public override void OnEnter()
		{
			Input.multiTouchEnabled = multiTouchEnabled.Value;
			Finish();
		}
	}
}
