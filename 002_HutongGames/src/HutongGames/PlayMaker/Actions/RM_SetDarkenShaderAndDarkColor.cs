/*
 * Switches every MeshRenderer among the owner's descendants to the BlendMode/Darken shader and
 * sets its material colour to the given RGBA; the owner's own renderer is not changed. Each
 * channel is clamped to 0..1 first, and the whole change runs once on entry.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_SetDarkenShaderAndDarkColor : FsmStateAction

	{
		public FsmOwnerDefault owner;
		public FsmFloat R;
		public FsmFloat G;
		public FsmFloat B;
		public FsmFloat A;
		
		GameObject go;
		
		void SetDarkenShaderAndDarkColor (GameObject parent)
		{
			for (int i=0; i<parent.transform.childCount; i++)
			{
				Renderer ren=parent.transform.GetChild(i).GetComponent<MeshRenderer>();
				if (ren!=null)
				{
					// Shader.Find looks the shader up by name at run time.
					ren.material.shader=Shader.Find("BlendMode/Darken");
					ren.material.color=new Color(R.Value, G.Value, B.Value, A.Value);	
				}
				SetDarkenShaderAndDarkColor(parent.transform.GetChild(i).gameObject);
			}
		}
		
		
		public override void OnEnter()
		{
			go = Fsm.GetOwnerDefaultTarget(owner);
			// Clamping writes back into the FSM variables, so their stored values change too.
			if (R.Value > 1f) R.Value = 1f;
			if (R.Value < 0f) R.Value = 0f;
			if (G.Value > 1f) G.Value = 1f;
			if (G.Value < 0f) G.Value = 0f;
			if (B.Value > 1f) B.Value = 1f;
			if (B.Value < 0f) B.Value = 0f;
			if (A.Value > 1f) A.Value = 1f;
			if (A.Value < 0f) A.Value = 0f;
			SetDarkenShaderAndDarkColor(go);
			Finish();
		}
	}
}
