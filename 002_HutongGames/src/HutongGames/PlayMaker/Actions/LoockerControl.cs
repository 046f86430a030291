/*
 * Sets lookObject to the owner's transform on every active Looker found on the Vedro object and
 * its children, then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Monster_GameObject")]
	[Tooltip("Verification Correct Number Click")]
	public class LoockerControl : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject Clicked")]
		public FsmOwnerDefault gameObject;

		public FsmGameObject Vedro;

		private GameObject go;


		public override void OnEnter()
		{	
			go = Fsm.GetOwnerDefaultTarget (gameObject);
			Looker[] lookers = Vedro.Value.GetComponentsInChildren<Looker> ();
			foreach (Looker l in lookers)
				l.lookObject = go.transform;
			Finish();
		}
	}
}
