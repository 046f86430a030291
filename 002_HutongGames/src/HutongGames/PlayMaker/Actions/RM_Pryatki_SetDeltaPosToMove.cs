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
			FsmVector3 expr_0E = new FsmVector3();
			expr_0E.UseVariable = true;
			this.finishPos = expr_0E;
			FsmVector3 expr_1A = new FsmVector3();
			expr_1A.UseVariable = true;
			this.storeNewFinishPos = expr_1A;
		}

		public override void OnEnter()
		{
			bool flag = this.sideToLook.Value == "RS";
			if (flag)
			{
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x + this.dX.Value, this.finishPos.Value.y, this.finishPos.Value.z);
			}
			bool flag2 = this.sideToLook.Value == "LS";
			if (flag2)
			{
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x - this.dX.Value, this.finishPos.Value.y, this.finishPos.Value.z);
			}
			bool flag3 = this.sideToLook.Value == "TS";
			if (flag3)
			{
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x, this.finishPos.Value.y + this.dY.Value, this.finishPos.Value.z);
			}
			bool flag4 = this.sideToLook.Value == "BS";
			if (flag4)
			{
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x, this.finishPos.Value.y - this.dY.Value, this.finishPos.Value.z);
			}
			bool flag5 = this.sideToLook.Value == "TR";
			if (flag5)
			{
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x + this.dX.Value, this.finishPos.Value.y + this.dY.Value, this.finishPos.Value.z);
			}
			bool flag6 = this.sideToLook.Value == "TL";
			if (flag6)
			{
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x - this.dX.Value, this.finishPos.Value.y + this.dY.Value, this.finishPos.Value.z);
			}
			bool flag7 = this.sideToLook.Value == "BR";
			if (flag7)
			{
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x + this.dX.Value, this.finishPos.Value.y - this.dY.Value, this.finishPos.Value.z);
			}
			bool flag8 = this.sideToLook.Value == "BL";
			if (flag8)
			{
				this.storeNewFinishPos.Value = new Vector3(this.finishPos.Value.x - this.dX.Value, this.finishPos.Value.y - this.dY.Value, this.finishPos.Value.z);
			}
			base.Finish();
		}
	}
}
