/*
 * On entering its state, writes the negation of boolVariable into storeResult and finishes at
 * once. The source variable itself is not changed.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Logic)]
	[Tooltip("Flips the value of a Bool Variable.")]
	public class BoolFlipCustom : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("Bool variable to flip.")]
		
		public FsmBool boolVariable;
		public FsmBool storeResult;
		public override void Reset()
		{
			boolVariable = null;
			storeResult = null;
		}
		
		public override void OnEnter()
		{
			storeResult.Value = !boolVariable.Value;
			
			Finish();
		}
	}
}
