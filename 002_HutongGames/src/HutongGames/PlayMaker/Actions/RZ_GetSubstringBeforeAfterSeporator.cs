/*
 * Splits a string at the first separator, keeping the part before or after it; without a separator
 * the input is copied whole.
 */
using System;
using System.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FF2_Tools")] 
	public class RZ_GetSubstringBeforeAfterSeporator : FsmStateAction
	{
		public FsmString inputStr = new FsmString{UseVariable = true};
		public FsmString outputStr = new FsmString{UseVariable = true};
		public FsmString seporator = new FsmString();
		public FsmBool before = new FsmBool();

		public RZ_GetSubstringBeforeAfterSeporator ()
		{
		}
		public override void OnEnter ()
		{
			// For "a_b_c" and "_", before gives "a" and after gives "b_c"; an empty separator
			// counts as found at index 0.
			if (inputStr.Value.Contains (seporator.Value)) {
				int indexOfSeporator = inputStr.Value.IndexOf (seporator.Value, 0);
				if (before.Value) {
					outputStr.Value = inputStr.Value.Substring (0, indexOfSeporator);
				} else {
					outputStr.Value = inputStr.Value.Substring (indexOfSeporator + seporator.Value.Length);
				}
				
			} else {
				outputStr.Value = inputStr.Value;
			}
			Finish ();		
		}
	}
}
