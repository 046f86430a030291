/*
 * Caches the target's ParticleSystem on entry, then copies emission rate and start size into it
 * every frame; the action never calls Finish.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class SetRateAndSpeed : FsmStateAction
	{
		public FsmOwnerDefault gameObject;
		public FsmFloat emissionRate;
		public FsmFloat size;

		ParticleSystem part;

		public override void OnEnter()
		{
			part = Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<ParticleSystem>();
		}

		public override void OnUpdate()
		{
			part.emissionRate = emissionRate.Value;
			part.startSize = size.Value;
		}
	}
}
