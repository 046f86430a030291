/*
 * A PlayMaker action that copies whether an object itself is active into a bool variable, once or
 * on every frame. The object's parents are not taken into account.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	
	[ActionCategory("Velverel/FunnyFoods2+")]
	public class isEnubleGameObject : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;

		public FsmBool everyFrame;
		public FsmBool isEnable;

		private GameObject go;
		
		public override void OnEnter()
		{
			// The target is resolved once on entry, and every update reuses it.
			go = Fsm.GetOwnerDefaultTarget(gameObject);
			isEnable.Value = go.activeSelf;
			if (!everyFrame.Value)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			isEnable.Value = go.activeSelf;
		}
	}
}
