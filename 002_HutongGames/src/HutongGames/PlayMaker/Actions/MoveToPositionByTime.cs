/*
 * Moves an object linearly to a target over a fixed time. Per-axis bools force the given
 * coordinate even when it is zero. Leaving the state always places the object on the target.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Monster_Transform")]
	public class MoveToPositionByTime : FsmStateAction{
        [RequiredField]
        public FsmOwnerDefault gameObject;
        public FsmFloat Xpos;
        public FsmFloat Ypos;
        public FsmFloat Zpos;
		public FsmFloat time;
        public FsmBool X;
		public FsmBool Y;
        public FsmBool Z;
        public FsmEvent FinishEv;

        private Vector3 StartPos;
        private Vector3 Pos;
        private float t;
        private GameObject go;

        public override void OnEnter(){
			go = Fsm.GetOwnerDefaultTarget (gameObject);			 
            Pos = go.transform.position;
            // A nonzero coordinate, or its axis flag set, replaces the current coordinate. For
            // example, Xpos 0 with X true moves to x = 0, while Xpos 0 with X false keeps x.
            if(Xpos.Value != 0.00||X.Value) Pos.x = Xpos.Value;
            if (Ypos.Value != 0.00 || Y.Value) Pos.y = Ypos.Value;
            if (Zpos.Value != 0.00 || Z.Value) Pos.z = Zpos.Value;
            t = 0;
            StartPos = go.transform.position;
        }

        public override void OnUpdate() {
            t += Time.deltaTime;
			// The fraction t over time rises from 0 to just past 1. At t = 0.5 with time 2, the
			// object is a quarter of the way along.
			go.transform.position = StartPos + t/time.Value * (Pos - StartPos);

			if (t > time.Value) {
                go.transform.position = Pos;
                Fsm.Event(FinishEv);
                Finish();
            }
        }
		public override void OnExit(){
			// Snapping again on exit puts the object at the target even when a transition leaves
			// the state mid-move.
			go.transform.position = Pos;
		}
    }
}
