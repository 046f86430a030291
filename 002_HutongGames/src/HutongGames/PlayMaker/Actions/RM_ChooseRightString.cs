using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class FsmStringEventPair
	{
		[RequiredField]
		public FsmString StringVar;
		[RequiredField]
		public FsmEvent EventVar;
	}

	public class RM_ChooseRightString : FsmStateAction
	{
		public FsmString mainString;
		[RequiredField]
		public FsmStringEventPair[] pairs;

		public RM_ChooseRightString()
		{
			this.mainString = new FsmString { UseVariable = true };
		}

		public override void OnEnter()
		{
			FsmStringEventPair[] array = this.pairs;
			for (int i = 0; i < array.Length; i++)
			{
				FsmStringEventPair fsmStringEventPair = array[i];
				if (fsmStringEventPair.StringVar.Value == this.mainString.Value)
				{
					base.Fsm.Event(fsmStringEventPair.EventVar);
				}
			}
			base.Finish();
		}
	}
}
