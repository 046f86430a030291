/*
 * Sets the alpha of every MeshRenderer material that has a _Color property on all descendants of
 * the owner; the owner's own renderer is not touched. alpha is first clamped to 0..1 and written
 * back, and with everyFrame the alpha is reapplied each frame.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_RecursiveSetAlpha : FsmStateAction
	{
		public FsmOwnerDefault owner;
		public FsmFloat alpha;
		public FsmBool everyFrame;
		private Transform tr;
		
		void SetAlpha (Transform trans)
		{
			
			for (int i=0; i<trans.childCount; i++)
			{
				Renderer ren=trans.GetChild(i).GetComponent<MeshRenderer>();
				if (ren!=null && ren.material.HasProperty("_Color"))
				{
					Color col=ren.material.color;
					col.a = alpha.Value;
					ren.material.color=col;
				}
				SetAlpha(trans.GetChild(i));
			}
		}
		
		public override void OnEnter()
		{
			tr = Fsm.GetOwnerDefaultTarget(owner).transform;
			if (alpha.Value > 1f) alpha.Value = 1f;
			if (alpha.Value < 0f) alpha.Value = 0f;
			SetAlpha(tr);
			if (!everyFrame.Value) Finish();
		}
		
		public override void OnUpdate()
		{
			SetAlpha(tr);
		}
	}
}
