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
			Animation component;
			if ((component = go.GetComponent<Animation>()) != null)
			{
				foreach (object obj in component)
				{
					AnimationState animationState = (AnimationState)obj;
					string name = animationState.name;
					if (component.IsPlaying(name))
					{
						// Sampling with the state enabled puts the pose at time 0; disabling it
						// afterwards stops playback.
						component[name].time = 0f;
						component[name].enabled = true;
						component.Sample();
						component[name].enabled = false;
					}
				}
			}
		}

		public FsmOwnerDefault[] gameObject;
	}
}
