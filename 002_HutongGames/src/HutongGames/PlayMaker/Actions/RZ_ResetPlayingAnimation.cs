/*
 * Rewinds every animation currently playing on each listed object to its first frame and leaves it
 * stopped there.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FF2_Viktor")]
	public class RZ_ResetPlayingAnimation : FsmStateAction
	{
		public override void OnEnter()
		{
			for (int i = 0; i < this.gameObject.Length; i++)
			{
				GameObject go = base.Fsm.GetOwnerDefaultTarget(this.gameObject[i]);
				this.ResetAnimation(go);
			}
			base.Finish();
		}

		public void ResetAnimation(GameObject go)
		{
			Animation animation;
			if ((animation = go.GetComponent<Animation>()) != null)
			{
				foreach (AnimationState animationState in animation)
				{
					string name = animationState.name;
					if (animation.IsPlaying(name))
					{
						// Sampling at time 0 with the state enabled applies the first-frame pose.
						// Disabling the state afterwards keeps the clip from advancing.
						animation[name].time = 0f;
						animation[name].enabled = true;
						animation.Sample();
						animation[name].enabled = false;
					}
				}
			}
		}

		public FsmOwnerDefault[] gameObject;
	}
}
