using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("BabyWizard")]
	[Tooltip("Input.multiTouchEnabled")]
	public class TD_MultiTouchEnabled : FsmStateAction
	{
		/// <summary>
		/// This field is only stored and is never applied to input. OnEnter simply finishes.
		/// </summary>
		public FsmBool multiTouchEnabled = false;

		public override void OnEnter()
		{
			Finish();
		}
	}
}
