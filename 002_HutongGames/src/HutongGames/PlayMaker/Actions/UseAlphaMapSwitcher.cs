/*
 * Turns the global shader keyword USE_SEPARATE_ALPHA_MAP on or off for all shaders according to
 * useAlphaMap, then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class UseAlphaMapSwitcher : FsmStateAction
	{
		public FsmBool useAlphaMap;

		public UseAlphaMapSwitcher()
		{
			this.useAlphaMap = new FsmBool { UseVariable = false };
		}

		public override void OnEnter()
		{
			if (this.useAlphaMap.Value)
			{
				Shader.EnableKeyword("USE_SEPARATE_ALPHA_MAP");
			}
			else
			{
				Shader.DisableKeyword("USE_SEPARATE_ALPHA_MAP");
			}
			base.Finish();
		}
	}
}
