/*
 * Finds which child of ParentGO lies closest to the owner and stores it. Distance is measured only
 * along the axes whose X, Y and Z flags are set, and the action runs once and finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Monster_GameObject")]
	public class CaltavelGetNearestChild : FsmStateAction
    {
		[RequiredField]
		public FsmOwnerDefault gameObject;
        public FsmGameObject ParentGO;
        public FsmGameObject StoreGO;
        public FsmBool X=true;
        public FsmBool Y=true;
        public FsmBool Z=true;
        GameObject go;
        GameObject go1;
        Vector3 pos;
        Vector3 pos1;
		public override void OnEnter()
		{
            go = Fsm.GetOwnerDefaultTarget(gameObject);
            go1 = ParentGO.Value;
            pos = go.transform.position;
            // A child farther than this starting limit is never chosen; with no children, or none
            // within it, StoreGO keeps its previous value.
            float allDist = 99999;
            for (int i = 0; i < go1.transform.childCount; i++)
            {
                GameObject obj = go1.transform.GetChild(i).gameObject;
                pos1=obj.transform.position;
                float dist1 = pos1.x - pos.x;
                float dist2 = pos1.y - pos.y;
                float dist3 = pos1.z - pos.z;
                // A cleared axis contributes zero, e.g. with Z off, children at (1,0,5) and
                // (2,0,0) from an owner at the origin score 1 and 2.
                if (!X.Value) { dist1 = 0;}
                if (!Y.Value) { dist2 = 0; }
                if (!Z.Value) { dist3 = 0; }
                float dist = Mathf.Sqrt(dist1 * dist1 + dist2 * dist2 + dist3 * dist3);
                // The strict comparison keeps the earlier child on ties.
                if (dist < allDist) {
                    StoreGO.Value = obj;
                    allDist = dist;
                }
                
            }
            Finish();
		}
	}
}
