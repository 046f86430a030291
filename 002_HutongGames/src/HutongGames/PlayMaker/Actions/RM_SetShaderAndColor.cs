/*
 * Sets the shader and color of MeshRenderer materials, on the target alone or on its whole
 * hierarchy, once or every frame. Color channels are clamped to 0–1 on entry, and a shader name
 * containing "RGBA" is rewritten before the lookup.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_SetShaderAndColor : FsmStateAction
	{
		public FsmOwnerDefault owner;
		public FsmString shaderName;
		public FsmFloat R;
		public FsmFloat G;
		public FsmFloat B;
		public FsmFloat A;
		public FsmBool isRecursive = true;
		public FsmBool everyFrame = false;

		private Transform tr;
		private Material mat;
		
		public RM_SetShaderAndColor ()
		{
		}

		private void SetShaderAndColor(Transform trans)
		{	
			// Only MeshRenderer is looked for, so other renderer types are left untouched.
			Renderer rend = (Renderer)trans.GetComponent(typeof(MeshRenderer));
						
			if (rend != null)
			{
				if (!shaderName.IsNone && shaderName.Value!= null && shaderName.Value.Length > 0)
				{
					//replace of errors in shader name
					if(shaderName.Value.Contains("RGBA")){
						// The rewrite is stored back in the variable; the result contains no
						// "RGBA", so it is not repeated.
						shaderName.Value = shaderName.Value.Replace("RGBA", "RGB+A");
					}

					rend.material.shader = Shader.Find (shaderName.Value);
				}
					      
				// The color is applied even when no shader name is given.
				rend.material.color = new Color(R.Value,G.Value,B.Value,A.Value);
			}	
		}
		
		private void RecursiveSetShaderAndColor(Transform trans)
		{
			SetShaderAndColor(trans);

			for(int i = 0; i < trans.transform.childCount; i ++)
			{
				SetShaderAndColor(trans.GetChild(i));
				RecursiveSetShaderAndColor(trans.GetChild(i));
			}
		}

		public override void OnEnter ()
		{
			tr = Fsm.GetOwnerDefaultTarget (owner).transform;
			
			// Clamping writes back into the FSM variables, so 1.5 becomes 1 there too.
			if (R.Value > 1f) R.Value = 1f;
			if (R.Value < 0f) R.Value = 0f;
			if (G.Value > 1f) G.Value = 1f;
			if (G.Value < 0f) G.Value = 0f;
			if (B.Value > 1f) B.Value = 1f;
			if (B.Value < 0f) B.Value = 0f;	
			if (A.Value > 1f) A.Value = 1f;
			if (A.Value < 0f) A.Value = 0f;

			if (isRecursive.Value)
				RecursiveSetShaderAndColor(tr);
			else
				SetShaderAndColor(tr);	

			if (!everyFrame.Value)
			{
				Finish();
			}
		}

		public override void OnUpdate ()
		{		
			if (isRecursive.Value)
				RecursiveSetShaderAndColor(tr);
			else
				SetShaderAndColor(tr);	
		}
	}
}
