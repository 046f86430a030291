/*
 * Sets the radius of the SphereCollider on the owner-default target when the state is entered,
 * then finishes; the target must have a SphereCollider.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class RZ_SetSphereSize : FsmStateAction
	{
		public override void OnEnter()
		{
			GameObject ownerDefaultTarget = base.Fsm.GetOwnerDefaultTarget(this.go);
			ownerDefaultTarget.transform.GetComponent<SphereCollider>().radius = this.radius.Value;
			base.Finish();
		}

		public FsmFloat radius;

		public FsmOwnerDefault go;
	}
}
