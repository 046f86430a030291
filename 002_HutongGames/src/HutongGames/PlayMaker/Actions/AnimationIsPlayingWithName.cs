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
			FsmBool expr_0E = new FsmBool();
			expr_0E.UseVariable = true;
			this.isPlaying = expr_0E;
		}

		public void DoCheckIsAnimationPlaying()
		{
			bool flag = this._animation != null;
			if (flag)
			{
				bool flag2 = this.AnimName.Value != string.Empty;
				if (flag2)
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
				this.isPlaying.Value = false;
			}
		}

		public override void OnEnter()
		{
			bool flag = this.animObj != null;
			if (flag)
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
			bool flag2 = !this.everyFrame.Value;
			if (flag2)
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
