/*
 * Poses legacy Animation clips on a target at a chosen time without leaving them running, once or
 * every frame.
 */
using System;
using UnityEngine;


namespace HutongGames.PlayMaker.Actions
{
	public class RM_SetPlayingAnimationTime : FsmStateAction
	{
		
		
		public FsmOwnerDefault gameObject;
		public FsmFloat animTime = new FsmFloat{UseVariable=false};
		public FsmBool normalize = true;
		public FsmBool everyFrame = false;  
		
		private GameObject go;
		/// <summary>
		/// When the action's own object is the target, only clips already playing are posed; for
		/// any other target every clip is.
		/// </summary>
		private bool useOwner;
		
		public override void Reset()
		{
			animTime.Value = 0;
			normalize.Value = true;
			everyFrame.Value = false;

		}
		
		public override void OnEnter()
		{
			go = Fsm.GetOwnerDefaultTarget(gameObject);
			useOwner = (gameObject.OwnerOption == OwnerDefaultOption.UseOwner); 
			
			DoResetAnimations();
			
			if (!everyFrame.Value)
			{
				Finish();
			}
		}
		
		public override void OnUpdate()
		{
			DoResetAnimations();
		}
		
		void DoResetAnimations()
		{
			// Negative times are clamped to zero in the variable itself.
			if (animTime.Value < 0f) animTime.Value = 0f;
			
			Animation anim = null;
			try { anim =  go.GetComponent<Animation>(); } catch { }
			if (anim == null) return;
			
			foreach (AnimationState state in anim)
			{
				String animName = state.name;
				
				if (anim.IsPlaying(animName) || !useOwner)
				{
					AnimationClip ac = anim.GetClip(animName);
					float animPlayTime;
					
					if (normalize.Value) 
					{
						// A fraction of the clip length, capped at 1: 0.5 on a 2-second clip gives
						// 1 second.
						animPlayTime = (animTime.Value > 1f) ? 1f*ac.length : animTime.Value*ac.length;
					}
					else 
					{
						animPlayTime = (animTime.Value > ac.length) ? ac.length : animTime.Value;
					}
					
					anim[animName].time = animPlayTime;		
					anim[animName].enabled = true;
					
					// The state is enabled only while Sample applies its pose.
					anim.Sample ();
					
					anim[animName].enabled = false;
				}
			}
		}
	}
}
