/*
 * Sets storeResult to true only if every direct child of parent is at least permissibleDistance
 * from fromObj in the X-Y plane. It stops at the first child that is closer, and a parent with no
 * children gives true. It finishes on entry.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_CheckDistanceToAllChilds : FsmStateAction
	{
		public FsmOwnerDefault fromObj;
		public FsmGameObject parent;
		public FsmFloat permissibleDistance;
		public FsmBool storeResult;
		private Transform _go;
		private Transform _parent;

		public override void OnEnter()
		{
			this._go = base.Fsm.GetOwnerDefaultTarget(this.fromObj).transform;
			this._parent = this.parent.Value.transform;
			this.storeResult.Value = true;
			for (int i = 0; i < this._parent.childCount; i++)
			{
				if (!this.CheckDistance(this._go.position, this._parent.GetChild(i).position))
				{
					this.storeResult.Value = false;
					break;
				}
			}
			base.Finish();
		}

		private bool CheckDistance(Vector3 from, Vector3 to)
		{
			// Planar distance that ignores z. A distance exactly equal to the limit counts as far
			// enough.
			float distance = Mathf.Sqrt(Mathf.Pow(to.x - from.x, 2f) + Mathf.Pow(to.y - from.y, 2f));
			bool result;
			if (distance < this.permissibleDistance.Value)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
	}
}
