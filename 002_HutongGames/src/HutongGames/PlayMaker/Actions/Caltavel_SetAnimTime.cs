/*
 * Poses an Animation clip at a chosen time without letting it play. OnEnter caches the owner and
 * settings through RebaseVar, then SetAnimTime reads animTime, optionally mirrors it and scales it
 * from 0–1 to seconds. The action finishes at once unless everyFrame is set; in that case OnUpdate
 * reapplies the time with the cached settings, while animTime itself is read again on each call.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Caltavel_UniAction")]
	public class Caltavel_SetAnimTime : FsmStateAction
	{
		public FsmOwnerDefault owner;
		[UIHint(UIHint.Animation)]
		public FsmString animName;

		public FsmFloat animTime;
		public FsmBool normallize;
		public FsmBool everyFrame;
		public FsmBool revertTime;

		GameObject go;
		string name;
		bool norm, every, rev;
		
		public Caltavel_SetAnimTime()
		{
		}



		public void RebaseVar()
		{
			go = Fsm.GetOwnerDefaultTarget(owner);
			name = animName.Value;
			norm = normallize.Value;
			every = everyFrame.Value;
			rev = revertTime.Value;
		}

		public void SetAnimTime()
		{
			float t = animTime.Value;

			// Reverting mirrors the time: normalized 0.25 becomes 0.75, and 0.5 s on a 2 s clip
			// becomes 1.5 s.
			if (rev)
			{
				if (norm)
					t = 1 - t;
				else
					t = go.GetComponent<Animation>().GetClip(name).length - t;
			}
			
			try
			{

				if (norm)
					t *= go.GetComponent<Animation>().GetClip(name).length;
                
				go.GetComponent<Animation>()[name].time = t;
                
				go.GetComponent<Animation>()[name].enabled = true;
				go.GetComponent<Animation>().Sample();
				go.GetComponent<Animation>()[name].enabled = false;
			}
			catch (System.Exception e)
			{
				Debug.LogError("Caltavel_SetAnimTime: could not set time of clip '" + name + "': " + e, go);
			}
		}


		public override void OnEnter()
		{
			RebaseVar();
			SetAnimTime();
            
			if (!every) Finish();
		}

		public override void OnUpdate()
		{
			SetAnimTime();
		}

	}
}
