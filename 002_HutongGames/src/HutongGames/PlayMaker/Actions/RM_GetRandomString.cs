/*
 * Stores a uniformly chosen entry of strings in storeResult, leaves it unchanged when the array is
 * empty, and finishes.
 */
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
			this.storeResult = new FsmString { UseVariable = true };
		}

		public override void OnEnter()
		{
			if (this.strings.Length > 0)
			{
				// Integer Range excludes its upper bound, so the index stays inside the array.
				int index = UnityEngine.Random.Range(0, this.strings.Length);
				this.storeResult.Value = this.strings[index].Value;
			}
			base.Finish();
		}
	}
}
