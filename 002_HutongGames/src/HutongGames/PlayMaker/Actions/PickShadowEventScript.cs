/*
 * Searches ParentShadow's children for ones that share ParentGO's name and lie within Distance of
 * the owner. For each match it stores the child and sends CorrectShadowFounded. Not is sent after
 * the loop only when no child matched.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Monster_GameObject")]
    public class PickShadowEventScript : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;

        public FsmGameObject ParentShadow;
        public FsmGameObject ParentGO;
        public FsmGameObject store;
        public FsmFloat Distance;

        public FsmEvent CorrectShadowFounded;
		public FsmEvent Not;

        public override void OnEnter()
        {
            GameObject player = Fsm.GetOwnerDefaultTarget(gameObject);
            GameObject ParentShadowGO = ParentShadow.Value;
            bool found = false;

                for (int i = 0; i < ParentShadowGO.transform.childCount; i++)
                {
                    GameObject shadow = ParentShadowGO.transform.GetChild(i).gameObject;

                    // Distance is measured in the XY plane only, so an offset of (3, 4, 10) gives
                    // 5 and any difference in z is ignored.
                    if (shadow.name == ParentGO.Value.name&&range(shadow.transform.position-player.transform.position)< Distance.Value)
                    {                        
                        // Every match overwrites store, so after the loop it holds the last
                        // matching child in sibling order.
                        store.Value = shadow;                        
                        found = true;
                        Fsm.Event(CorrectShadowFounded);
                    }
                }
			if (!found)
				Fsm.Event (Not);
            Finish();
        }
        /// <summary>
        /// Uses only x and y, unlike the 3D range in MoveToPosBySpeed.
        /// </summary>
        public float range(Vector3 V)
        {
            return Mathf.Sqrt(V.x * V.x + V.y * V.y);
        }
    }
}
