/*
 * Sends specificLanguage when the current language code is one of the SpecificLanguages names,
 * otherwise nonSpecificLanguage, then finishes.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class RZ_CheckSpecificLanguage : FsmStateAction
	{
		public FsmEvent specificLanguage;
		public FsmEvent nonSpecificLanguage;

		public RZ_CheckSpecificLanguage ()
		{
		}

		public override void OnEnter ()
		{
			string[] specificLanguages = Enum.GetNames (typeof(FunnyFoods.SpecificLanguages));
			// Only the language is lowercased, so enum names must be lowercase to match.
			if (specificLanguages.Contains (AppState.instance.currentLangStr.ToLower ())) {
				Fsm.Event (this.specificLanguage);
			} else {
				Fsm.Event (this.nonSpecificLanguage);
			}
			Finish ();
		}
	}
}
