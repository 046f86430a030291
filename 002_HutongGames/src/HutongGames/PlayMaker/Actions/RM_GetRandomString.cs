using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_GetRandomString : FsmStateAction
	{
		public FsmString[] strings;
		public FsmString storeResult;

		public RM_GetRandomString()
		{
			FsmString expr_0E = new FsmString();
			expr_0E.UseVariable = true;
			this.storeResult = expr_0E;
		}

		public override void OnEnter()
		{
			if (this.strings.Length > 0)
			{
				int num = UnityEngine.Random.Range(0, this.strings.Length);
				this.storeResult.Value = this.strings[num].Value;
			}
			base.Finish();
		}
	}
}
