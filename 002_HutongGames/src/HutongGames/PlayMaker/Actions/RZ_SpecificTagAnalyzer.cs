/*
 * Stores the name of a language-specific Sex value for the target's element. It stores an empty
 * string when the language isn't specific or the target has no SexTagger.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class RZ_SpecificTagAnalyzer : FsmStateAction
	{
		[RequiredField] public FsmOwnerDefault goWithSex;
		[RequiredField] public FsmString storeTag;

		private String language;
		
		
		public RZ_SpecificTagAnalyzer ()
		{
		}
		
		public override void OnEnter ()
		{
			this.language = AppState.instance.currentLangStr.ToLower ();
			string[] specificLanguages = Enum.GetNames (typeof(FunnyFoods.SpecificLanguages));
			FunnyFoods.Sex sex;
			var sextagger = Fsm.GetOwnerDefaultTarget(goWithSex).gameObject.GetComponent<SexTagger>();
			
			if (specificLanguages.Contains (language) && sextagger!= null) {
				// A missing entry leaves sex at its default, so the name for the enum's zero value
				// is stored.
				FunnyFoods.LanguageData.instance.GetFoodSex(language).TryGetValue(sextagger.thisGameElement, out sex);
				this.storeTag.Value = Enum.GetName(typeof(FunnyFoods.Sex), sex);
			} else {
				storeTag.Value = String.Empty;
			}
			Finish ();	
		}
		
		
	}
}
