/*
 * Writes the loaded scene's name into storeResult unless that is None, then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class RZ_GetCurrentSceneName : FsmStateAction
	{
		public FsmString storeResult;

		public RZ_GetCurrentSceneName ()
		{
		}

		public override void OnEnter ()
		{
			if (!storeResult.IsNone) {
				storeResult.Value = Application.loadedLevelName;
			}
			Finish ();
		}
	}
}
