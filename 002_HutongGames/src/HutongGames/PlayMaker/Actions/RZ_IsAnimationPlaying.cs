/*
 * Reports whether a legacy Animation on the target is playing, storing the result and sending
 * isTrue or isFalse, once or every frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FF2_Tools")]    
	public class RZ_IsAnimationPlaying : FsmStateAction 
	{
		[RequiredField] public FsmOwnerDefault animObj;
		public FsmEvent isTrue;
		public FsmEvent isFalse;
		public FsmBool storeResult = new FsmBool{UseVariable = true};
		public FsmBool everyFrame;

		private GameObject _go;
		private Animation _animation;

		/// <summary>
		/// A target without an Animation counts as not playing; with everyFrame the chosen event is
		/// sent on each update.
		/// </summary>
		public void DoCheckIsAnimationPlaying()
		{
			if(_animation != null)
			{
				if(_animation.isPlaying)
				{
					if(!storeResult.IsNone)
					{
						storeResult.Value = true;
					}
					if(isTrue != null)
					{
						Fsm.Event(isTrue);
					}
				}
				else
				{
					if(!storeResult.IsNone)
					{
						storeResult.Value = false;
					}
					if(isFalse != null)
					{
						Fsm.Event(isFalse);
					}
				}
			}
			else
			{
				if(!storeResult.IsNone)
				{
					storeResult.Value = false;
				}
				if(isFalse != null)
				{
					Fsm.Event(isFalse);
				}
			}
		}
		
		public override void OnEnter()
		{
			if(animObj != null)
			{
				_go = Fsm.GetOwnerDefaultTarget(animObj);
				// Any exception from the lookup, such as a missing target, leaves _animation null,
				// which reports false.
				try
				{	
					_animation = _go.GetComponent<Animation>();
				}
				catch
				{
					_animation = null;
				}
			}
			else
			{
				if(!storeResult.IsNone)
				{
					storeResult.Value = false;
				}
				if(isFalse != null)
				{
					Fsm.Event(isFalse);
				}
				Finish();
			}

			DoCheckIsAnimationPlaying();
			
			// Without everyFrame the result is checked only on entry.
			if (!everyFrame.Value) 
			{
				Finish ();	
			}
		}
		
		public override void OnUpdate()
		{
			DoCheckIsAnimationPlaying();
		}
}
}
