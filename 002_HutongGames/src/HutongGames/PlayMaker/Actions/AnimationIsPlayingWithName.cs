/*
 * Writes into isPlaying whether the target's legacy Animation component is playing, either a named
 * clip or any clip when AnimName is empty. OnEnter looks up the component once and checks it; with
 * everyFrame set, OnUpdate repeats the check each frame until the state exits.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Velverel/FunnyFoods2+"), Tooltip("Is animation is playing by name?")]
	public class AnimationIsPlayingWithName : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault animObj;
		[RequiredField]
		public FsmBool isPlaying;
		public FsmString AnimName;
		public FsmBool everyFrame;
		private GameObject _go;
		private Animation _animation;

		public AnimationIsPlayingWithName()
		{
			// Starts isPlaying bound to a variable so other actions can read the result.
			this.isPlaying = new FsmBool { UseVariable = true };
		}

		public void DoCheckIsAnimationPlaying()
		{
			if (this._animation != null)
			{
				// An empty name means "any clip": the component-wide isPlaying flag is used
				// instead of a per-clip lookup.
				if (this.AnimName.Value != string.Empty)
				{
					this.isPlaying.Value = this._animation.IsPlaying(this.AnimName.Value);
				}
				else
				{
					this.isPlaying.Value = this._animation.isPlaying;
				}
			}
			else
			{
				// A target without an Animation component reports false.
				this.isPlaying.Value = false;
			}
		}

		public override void OnEnter()
		{
			if (this.animObj != null)
			{
				this._go = base.Fsm.GetOwnerDefaultTarget(this.animObj);
				this._animation = this._go.GetComponent<Animation>();
			}
			else
			{
				this.isPlaying.Value = false;
				base.Finish();
			}
			this.DoCheckIsAnimationPlaying();
			if (!this.everyFrame.Value)
			{
				base.Finish();
			}
		}

		public override void OnUpdate()
		{
			this.DoCheckIsAnimationPlaying();
		}
	}
}
