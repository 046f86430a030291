/*
 * Looks up the owner-default target when the state is entered and finishes at once, without
 * changing or storing the object.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Verification Correct Number Click")]
	[ActionCategory("Monster_GameObject")]
	public class AddSpot : FsmStateAction
	{
		public override void OnEnter()
		{
			base.Fsm.GetOwnerDefaultTarget(this.gameObject);
			base.Finish();
		}

		[RequiredField]
		[Tooltip("The GameObject Clicked")]
		public FsmOwnerDefault gameObject;
	}
}
