/*
 * Pushes the app's current language string into FSM string variables and into the I2 localization
 * manager, then finishes. activeLang only takes a value that names a known language, while
 * activeLangForSound and the localization code follow the raw app setting.
 */
using UnityEngine;
using System;
using I2.Loc;

namespace HutongGames.PlayMaker.Actions
{
    public class RM_GetActiveAppParams : FsmStateAction
    {
        [UIHint(UIHint.Variable)]
        public FsmString activeLang;

        [UIHint(UIHint.Variable)]
        public FsmString activeLangForSound;

        [UIHint(UIHint.Variable)]
        public FsmBool activeAppType;

        public override void OnEnter ()
        {
            if (!activeLang.IsNone)
            {
                // currLang must equal one of the ReadyLanguages enum names exactly, case included;
                // when nothing matches, activeLang falls back to "en".
                string[] allCurrentLanguages = Enum.GetNames(typeof(ReadyLanguages));

                string currLang = GlobalSingletonBehaviour<AppState>.instance.currentLangStr;

                bool isFoundLanguage = false;
                for (int i = 0; i < allCurrentLanguages.Length; i++)
                {
                    if (currLang == allCurrentLanguages[i])
                    {
                        activeLang.Value = currLang;
                        isFoundLanguage = true;
                    }
                }
                if (!isFoundLanguage)
                {
                    activeLang.Value = "en";
                }
            }
            if (!activeLangForSound.IsNone)
            {
                activeLangForSound.Value = GlobalSingletonBehaviour<AppState>.instance.currentLangStr;
            }

            // Codes pass through unchanged except two: "zh_tw" becomes "zh-TW" and "msMY" becomes
            // "ms-MY". The second line keeps the first line's result unless the current string is
            // "msMY".
            LocalizationManager.CurrentLanguageCode = GlobalSingletonBehaviour<AppState>.instance.currentLangStr == "zh_tw" ? "zh-TW" : GlobalSingletonBehaviour<AppState>.instance.currentLangStr;
            LocalizationManager.CurrentLanguageCode = GlobalSingletonBehaviour<AppState>.instance.currentLangStr == "msMY" ? "ms-MY" : LocalizationManager.CurrentLanguageCode;

            base.Finish();
        }
    }
}
