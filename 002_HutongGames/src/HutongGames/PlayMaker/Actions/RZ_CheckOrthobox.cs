/*
 * Sets the "EasterEnabled" PlayerPrefs flag from the device language and the app language on state
 * entry, then finishes.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class RZ_CheckOrthobox : FsmStateAction
	{
		public override void OnEnter ()
		{
			RZ_OrthoboxCountriesAnalyzer.CheckIsEnableOrthobox ();
			Finish ();
		}
	}
}

public static class RZ_OrthoboxCountriesAnalyzer {
	public static void CheckIsEnableOrthobox() {
		string[] names = Enum.GetNames (typeof(OrthoboxCountriesNames));
		// The flag is 1 when either the device's SystemLanguage name or the app language's mapped
		// name matches an OrthoboxCountriesNames entry; for example, app language ru is checked as
		// "Russian".
		if (
			names.Contains (Enum.GetName (typeof(SystemLanguage), Application.systemLanguage)) 
			|| names.Contains (Enum.GetName (typeof(SystemLanguage), CyreDorToSystemLanguage (AppState.instance.currentLang)))) {
			PlayerPrefs.SetInt ("EasterEnabled", 1);
		} else {
			PlayerPrefs.SetInt ("EasterEnabled", 0);			
		}
	}

	/// <summary>
	/// Eleven codes are mapped; any other code falls back to English.
	/// </summary>
	static SystemLanguage CyreDorToSystemLanguage (CyreDorUILang lang) {
		switch (lang) {
		case CyreDorUILang.en : return SystemLanguage.English;
		case CyreDorUILang.ru : return SystemLanguage.Russian;
		case CyreDorUILang.ja : return SystemLanguage.Japanese;
		case CyreDorUILang.fr : return SystemLanguage.French;
		case CyreDorUILang.es : return SystemLanguage.Spanish;
		case CyreDorUILang.it : return SystemLanguage.Italian;
		case CyreDorUILang.pt : return SystemLanguage.Portuguese;
		case CyreDorUILang.de : return SystemLanguage.German;
		case CyreDorUILang.zh : return SystemLanguage.Chinese;
		case CyreDorUILang.ko : return SystemLanguage.Korean;
		case CyreDorUILang.tr : return SystemLanguage.Turkish;
		default: return SystemLanguage.English;
		}
	}

}
