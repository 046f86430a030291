/*
 * Sets the app language on state entry: it switches to a Taiwan variant of Chinese when that
 * applies, colors the owner's first child text yellow, and writes the requested language to the
 * FSM variables and the app state.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;
using TMPro;
using FunnyFoods;

namespace HutongGames.PlayMaker.Actions
{
    public class RM_SetAppLang : FsmStateAction
    {
        [UIHint (UIHint.Variable)]
        public FsmString activeLang;
        public FsmString activeLangForSound;
        public FsmString needLang;

        TextMeshPro textComponent;
        
        public RM_SetAppLang ()
        {
        }

        public override void OnEnter ()
        {
            // activeLang is read here before it is overwritten below; the variant becomes "zh_tw".
            if (InAppProducts.instance.CountryCode == CyreDorCountryCode.TW 
                && activeLang.Value == CyreDorUILang.zh.ToString ()) {
                base.Owner.name = (CyreDorUILang.zh + "_" + CyreDorCountryCode.TW).ToLower();
                needLang.Value = (CyreDorUILang.zh + "_" + CyreDorCountryCode.TW).ToLower();
            }

            textComponent = base.Owner.transform.GetChild(0).GetComponent<TextMeshPro> ();
            textComponent.color = Color.yellow;

            string[] readyLanguages = Enum.GetNames (typeof(ReadyLanguages));
            string actualLang = needLang.Value;
            // Names missing from ReadyLanguages fall back to "en" here, but sound and app state
            // keep the requested code.
            activeLang.Value = readyLanguages.Contains(actualLang) ? actualLang : "en";
            activeLangForSound.Value = needLang.Value;
            AppState.instance.currentLangStr = needLang.Value;

            Finish ();
        }
    }
}
