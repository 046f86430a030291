/*
 * Sorts the main camera aspect into one of three named bands, stores the band name, and sends that
 * band's event if one is assigned.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_CheckAspect : FsmStateAction
	{
		public FsmEvent _16on9;
		public FsmEvent _4on3;
		public FsmEvent _3on2;

        public FsmString saveAspectName = new FsmString{ UseVariable = true };

		public override void OnEnter()
		{
			float  aspect = Camera.main.aspect;            
			// Aspect is width over height, so 1.78 gives 16on9, 1.5 gives 3on2 and 1.33 gives
			// 4on3.
			if (aspect >= 1.55f)
			{
                saveAspectName.Value = "16on9";
				if (_16on9 != null) Fsm.Event(_16on9);
			}
			else
				if (aspect >= 1.49f)
			{
                saveAspectName.Value = "3on2";
				if (_3on2 != null) Fsm.Event(_3on2);
			} else
			{
				saveAspectName.Value = "4on3";
				if (_4on3 != null) Fsm.Event(_4on3);
			}
			Finish();
		}
	}
}
