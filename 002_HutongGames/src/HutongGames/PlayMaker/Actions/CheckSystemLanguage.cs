/*
 * Matches the device language against a list of codes. The result goes into an optional bool, and
 * trueEvent is sent on a match.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class CheckSystemLanguage : FsmStateAction
    {
		public FsmString[] languages;

		public FsmEvent trueEvent;

		public FsmEvent falseEvent;


		[UIHint(UIHint.Variable)]
		public FsmBool storeValue;

        public override void OnEnter()
        {
			// The code is the first two letters of the SystemLanguage enum name, lowercased:
			// English gives en and Russian gives ru. List entries must use that form.
			string sysLang = Application.systemLanguage.ToString().Substring(0, 2).ToLower();
			if (!storeValue.IsNone) storeValue.Value=false;
			for (int i = 0; i < languages.Length; i++) {
				if (languages[i].Value == sysLang) {
					if (!storeValue.IsNone) storeValue.Value=true;
					Fsm.Event (trueEvent);
					Finish();
					return;
				}


			}

			Fsm.Event (falseEvent);
            Finish();
        }
    }
}
