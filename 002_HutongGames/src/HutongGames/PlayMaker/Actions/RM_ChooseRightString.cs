/*
 * Compares mainString with each pair's string, sends the paired event on a match, then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// One lookup entry: a string to match and the event to send when it matches.
	/// </summary>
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
			FsmStringEventPair[] eventPairs = this.pairs;
			for (int i = 0; i < eventPairs.Length; i++)
			{
				FsmStringEventPair fsmStringEventPair = eventPairs[i];
				// Every matching pair fires, not just the first, so duplicate strings send several
				// events.
				if (fsmStringEventPair.StringVar.Value == this.mainString.Value)
				{
					base.Fsm.Event(fsmStringEventPair.EventVar);
				}
			}
			base.Finish();
		}
	}
}
