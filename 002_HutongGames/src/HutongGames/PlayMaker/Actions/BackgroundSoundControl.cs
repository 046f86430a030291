/*
 * Turns the global BackgroundSound game object on or off according to OnOff, does nothing if that
 * global is unset, and finishes at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class BackgroundSoundControl : FsmStateAction
	{
		public Status OnOff;

		public override void OnEnter()
		{
			if (FsmVariables.GlobalVariables.GetFsmGameObject("BackgroundSound").Value != null)
			{
				if (this.OnOff == Status.OFF)
				{
					FsmVariables.GlobalVariables.GetFsmGameObject("BackgroundSound").Value.SetActive(false);
				}
				else
				{
					FsmVariables.GlobalVariables.GetFsmGameObject("BackgroundSound").Value.SetActive(true);
				}
			}
			base.Finish();
		}
	}
}
