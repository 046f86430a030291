/*
 * Offsets finishPos by dX and/or dY according to a two-letter side code, stores the result in
 * storeNewFinishPos, then finishes. R and L shift x by +dX and −dX, and T and B shift y by +dY and
 * −dY. A trailing S marks a single side, while TR, TL, BR and BL apply both shifts. z is kept, and
 * any other code leaves storeNewFinishPos unchanged.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_Pryatki_SetDeltaPosToMove : FsmStateAction
	{
		public FsmVector3 finishPos;
		public FsmFloat dX;
		public FsmFloat dY;
		public FsmString sideToLook;
		public FsmVector3 storeNewFinishPos;

		public RM_Pryatki_SetDeltaPosToMove()
		{
			// Both positions start as variable bindings so they can be read from and written to
			// FSM variables.
			this.finishPos = new FsmVector3 { UseVariable = true };
			this.storeNewFinishPos = new FsmVector3 { UseVariable = true };
		}

		public override void OnEnter()
		{
			if (this.sideToLook.Value == "RS")
			{
				// Example: finishPos (1, 2, 0) with dX 0.5 gives (1.5, 2, 0).
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x + this.dX.Value, this.finishPos.Value.y, this.finishPos.Value.z);
			}
			if (this.sideToLook.Value == "LS")
			{
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x - this.dX.Value, this.finishPos.Value.y, this.finishPos.Value.z);
			}
			if (this.sideToLook.Value == "TS")
			{
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x, this.finishPos.Value.y + this.dY.Value, this.finishPos.Value.z);
			}
			if (this.sideToLook.Value == "BS")
			{
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x, this.finishPos.Value.y - this.dY.Value, this.finishPos.Value.z);
			}
			if (this.sideToLook.Value == "TR")
			{
				// Diagonal: finishPos (1, 2, 0), dX 0.5 and dY 0.3 give (1.5, 2.3, 0).
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x + this.dX.Value, this.finishPos.Value.y + this.dY.Value, this.finishPos.Value.z);
			}
			if (this.sideToLook.Value == "TL")
			{
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x - this.dX.Value, this.finishPos.Value.y + this.dY.Value, this.finishPos.Value.z);
			}
			if (this.sideToLook.Value == "BR")
			{
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x + this.dX.Value, this.finishPos.Value.y - this.dY.Value, this.finishPos.Value.z);
			}
			if (this.sideToLook.Value == "BL")
			{
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x - this.dX.Value, this.finishPos.Value.y - this.dY.Value, this.finishPos.Value.z);
			}
			base.Finish();
		}
	}
}
