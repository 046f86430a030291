/*
 * Assigns one layer to each listed target and, when isRecursive is set, to all of its descendants.
 * With everyFrame it repeats the assignment every frame.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Recursive sets a Game Object's Layer.")]
	public class RZ_SetLayer : FsmStateAction
	{
		public override void OnEnter()
		{
			for (int i = 0; i < this.gameObject.Length; i++)
			{
				this.GO = base.Fsm.GetOwnerDefaultTarget(this.gameObject[i]);
				this.DoSetLayer(this.GO);
				if (this.isRecursive.Value)
				{
					this.RecursiveDoSetLayer(this.GO);
				}
			}
			if (!this.everyFrame.Value)
			{
				base.Finish();
			}
		}

		public override void OnUpdate()
		{
			for (int i = 0; i < this.gameObject.Length; i++)
			{
				this.GO = base.Fsm.GetOwnerDefaultTarget(this.gameObject[i]);
				this.DoSetLayer(this.GO);
				if (this.isRecursive.Value)
				{
					this.RecursiveDoSetLayer(this.GO);
				}
			}
		}

		private void DoSetLayer(GameObject go)
		{
			// Unity layers run from 0 to 31, so layer must be within that range.
			go.layer = this.layer;
		}

		/// <summary>
		/// Works depth-first: each object is set before its children, down to the leaves.
		/// </summary>
		private void RecursiveDoSetLayer(GameObject go)
		{
			this.DoSetLayer(go);
			for (int i = 0; i < go.transform.childCount; i++)
			{
				this.RecursiveDoSetLayer(go.transform.GetChild(i).gameObject);
			}
		}

		[RequiredField]
		public FsmOwnerDefault[] gameObject;

		[UIHint(UIHint.Layer)]
		public int layer;

		public FsmBool isRecursive;

		public FsmBool everyFrame;

		/// <summary>
		/// Holds the target last handled; it is overwritten for each entry of the array.
		/// </summary>
		private GameObject GO;
	}
}
