/*
 * Enables or disables every PlayMakerFSM on one target object by its FsmName when the state is
 * entered. The siluet flag picks which names stay enabled, and the action finishes at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class AN_POM_FSMEnable : FsmStateAction
	{
		public override void OnEnter()
		{
			GameObject ownerDefaultTarget = base.Fsm.GetOwnerDefaultTarget(this.obj);
			// With siluet true only the FSM named "FSM" stays enabled. Otherwise only the two
			// names listed below stay enabled. In both branches the names must match exactly, and
			// every other FSM is disabled.
			if (this.siluet.Value)
			{
				foreach (PlayMakerFSM playMakerFSM in ownerDefaultTarget.GetComponents<PlayMakerFSM>())
				{
					if (playMakerFSM.FsmName == "FSM")
					{
						playMakerFSM.enabled = true;
					}
					else
					{
						playMakerFSM.enabled = false;
					}
				}
			}
			else
			{
				foreach (PlayMakerFSM playMakerFSM in ownerDefaultTarget.GetComponents<PlayMakerFSM>())
				{
					if (playMakerFSM.FsmName == "FSM1" || playMakerFSM.FsmName == " FSM2")
					{
						playMakerFSM.enabled = true;
					}
					else
					{
						playMakerFSM.enabled = false;
					}
				}
			}
			base.Finish();
		}

		public FsmOwnerDefault obj;

		public FsmBool siluet;
	}
}
