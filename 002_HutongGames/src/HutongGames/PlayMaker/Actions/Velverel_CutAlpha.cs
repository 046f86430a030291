/*
 * A PlayMaker action that pushes angle, scale and colour values into shader properties of a
 * renderer's material, once or every frame.
 */
using UnityEngine;
 
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Velverel/FunnyFoods2+")]
	public class Velverel_CutAlpha : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject to set.")]
		public FsmOwnerDefault gameObject;
 
		public FsmFloat alpha;

		public FsmFloat Wscale;

		public FsmFloat RValue;

		public FsmColor Color;

		public FsmBool ClampU;

		public FsmBool everyFrame;
		
		private GameObject go;

		private Material mat;
		 
		public override void OnEnter()
		{
			go = Fsm.GetOwnerDefaultTarget(gameObject);
			
			SetAlphaCut();
			
			if (!everyFrame.Value)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			SetAlphaCut();
		}

		public void SetAlphaCut()
		{
		 // Renderer.material returns this renderer's own material instance, so other objects that
		 // share the material are not changed.
		 mat = go.GetComponent<Renderer>().material;

			go.GetComponent<Renderer>().material.SetFloat("_Angle", alpha.Value);
		 // Only the fourth component carries Wscale; the first three are fixed at 0, 0 and 1.
		 mat.SetVector("_PosScale",new Vector4(0,0,1,Wscale.Value));
         mat.SetColor("_MaskedColor",Color.Value);
		 mat.SetVector("_MaskedColor",new Vector4(0,RValue.Value,0,1));
		}
    }
}
