/*
 * Sets isSecondery to true when the owner has a sibling tagged MisteryPos whose name differs from
 * the owner's. Otherwise the variable keeps its previous value.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_Train_CheckIfSecondary : FsmStateAction
	{
		public FsmBool isSecondery;
		private Transform _thisP;
		private Transform _this;

		public override void OnEnter()
		{
			this._this = base.Owner.transform;
			this._thisP = this._this.parent;
			for (int i = 0; i < this._thisP.childCount; i++)
			{
				Transform child = this._thisP.GetChild(i);
				// Siblings are told apart by name, so a tagged sibling with the owner's name is
				// skipped.
				if (child.name != this._this.name && child.tag == "MisteryPos")
				{
					this.isSecondery.Value = true;
					break;
				}
			}
			base.Finish();
		}
	}
}
