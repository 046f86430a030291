/*
 * Sets isSame to whether all direct children of the owner share the first child's name; a single
 * child gives true.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_Train_CheckIsSame : FsmStateAction
	{
		public FsmBool isSame;

		public RM_Train_CheckIsSame()
		{
			this.isSame = new FsmBool { UseVariable = true };
		}

		public override void OnEnter()
		{
			bool allSame = true;
			string name = base.Owner.transform.GetChild(0).name;
			// The scan starts at index 1 because child 0 supplies the reference name.
			for (int i = 1; i < base.Owner.transform.childCount; i++)
			{
				if (name != base.Owner.transform.GetChild(i).name)
				{
					allSame = false;
					break;
				}
			}
			this.isSame.Value = allSame;
			base.Finish();
		}
	}
}
