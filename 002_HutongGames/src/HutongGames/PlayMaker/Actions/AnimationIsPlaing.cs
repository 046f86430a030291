/*
 * Reports whether the owner's Animation component is playing any clip. The result goes to an FSM
 * bool once on entry, or on every update until the state exits when EveryFrame is set.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{

    [ActionCategory("Monster_Animation")]
	[Tooltip("Verification is anim plaing")]
	public class AnimationIsPlaing : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject Clicked")]
		public FsmOwnerDefault gameObject;
		[RequiredField]
		[Tooltip("bool for store result")]
		public FsmBool isPlaying;
        public FsmBool EveryFrame;
        /// <summary>
        /// Resolved once in OnEnter and reused by OnUpdate, so a change of owner target mid-state
        /// is not picked up.
        /// </summary>
        GameObject go;
        public override void OnEnter()
		{
            go = Fsm.GetOwnerDefaultTarget(gameObject);
            isPlaying.Value = go.GetComponent<Animation>().isPlaying;
            if (!EveryFrame.Value) Finish();
		}
        public override void OnUpdate()
        {
            if (EveryFrame.Value)
                isPlaying.Value = go.GetComponent<Animation>().isPlaying;
        }

    }

}
