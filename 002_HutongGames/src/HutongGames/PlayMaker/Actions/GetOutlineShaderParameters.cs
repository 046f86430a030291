/*
 * Reads the base colour and outline settings from the materials of the objects in objs into float
 * variables. It reads once on entry or, with everyFrame set, again on every update. Objects are
 * read in array order into the same variables, so after a pass they hold the values of the last
 * object that has a MeshRenderer. Objects without one leave the variables as they were.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Velverel/FunnyFoods2+")]
	public class GetOutlineShaderParameters : FsmStateAction
	{
		public override void OnEnter()
		{
			SetParams();
			// When everyFrame is checked the action keeps running and OnUpdate reads the values
			// again each frame.
			if (!everyFrame.Value)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			SetParams();
		}

		private void SetParams()
		{
			for (int i = 0; i < objs.Length; i++) 
			{
				SetParam (objs [i].Value.gameObject);
			}
		}

		public void SetParam(GameObject go)
		{
			Renderer r = go.GetComponent<MeshRenderer> ();
			if (r != null)
			{
				R.Value = r.material.color.r;
				G.Value = r.material.color.g;
				B.Value = r.material.color.b;
				A.Value = r.material.color.a;

				// The outline colour is read as a Vector4 whose x, y, z and w fill the red, green,
				// blue and alpha outline variables.
				OutlineR.Value = r.material.GetVector ("_OutlineColor").x;
				OutlineG.Value = r.material.GetVector ("_OutlineColor").y;
				OutlineB.Value = r.material.GetVector ("_OutlineColor").z;
				OutlineA.Value = r.material.GetVector ("_OutlineColor").w;
				OutlineSize.Value = go.GetComponent<Renderer>().material.GetFloat ("_OutlineSize"); 
				TextureInfluence.Value = go.GetComponent<Renderer>().material.GetFloat ("_TexInfluence");
			}
		}

		public FsmGameObject[] objs;
		public FsmFloat A;
		public FsmFloat R,G,B;

		public FsmFloat OutlineSize;
		public FsmFloat TextureInfluence;

		public FsmFloat OutlineR,OutlineG,OutlineB,OutlineA;
		public FsmBool everyFrame;

	}
}
