using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class BackgroundSoundControl : FsmStateAction
	{
		public Status OnOff;

		public override void OnEnter()
		{
			bool flag = FsmVariables.GlobalVariables.GetFsmGameObject("BackgroundSound").Value != null;
			if (flag)
			{
				bool flag2 = this.OnOff == Status.OFF;
				if (flag2)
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
