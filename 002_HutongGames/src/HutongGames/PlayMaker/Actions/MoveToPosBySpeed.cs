/*
 * Moves an object in a straight line to a target at constant speed. OnEnter fixes the start, the
 * target and the duration. OnUpdate interpolates linearly by elapsed time, then snaps to the
 * target and fires FinishEv once time runs out.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Monster_Transform")]
	
	public class MoveToPosBySpeed : FsmStateAction{
        [RequiredField]
        public FsmOwnerDefault gameObject;
        public FsmFloat Xpos;
        public FsmFloat Ypos;
        public FsmFloat Zpos;
		public FsmFloat speed;
		public FsmEvent FinishEv;	

        private Vector3 StartPos;
        private Vector3 Pos;
        private float t;
        private float time;
        private GameObject go;

        /// <summary>
        /// Full 3D length of the vector, the same quantity as Vector3.magnitude.
        /// </summary>
        public float range(Vector3 A)
        {
            return Mathf.Sqrt(A.x * A.x + A.y * A.y+A.z*A.z);
        }

        public override void OnEnter(){
			go = Fsm.GetOwnerDefaultTarget (gameObject);			 
            Pos = go.transform.position;
            // A zero field keeps the object's current coordinate on that axis.
            if (Xpos.Value != 0) Pos.x = Xpos.Value;
            if (Ypos.Value != 0) Pos.y = Ypos.Value;
            if (Zpos.Value != 0) Pos.z = Zpos.Value;
            StartPos = go.transform.position;
            // Duration is distance over speed, so 10 units at speed 4 gives 2.5 seconds.
            time = range(Pos - StartPos) / speed.Value;            
            t = 0;
        }

        public override void OnUpdate() {
            t += Time.deltaTime;
            go.transform.position = StartPos + t / time * (Pos - StartPos);            

            // Finish is not called here, so OnUpdate keeps running until FinishEv takes the FSM
            // out of the state.
            if (t > time) {
                go.transform.position = Pos;
                Fsm.Event(FinishEv);
            }
        }
    }
}
