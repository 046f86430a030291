/*
 * Destroys every child of the owner in one pass and finishes at once.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{

    [ActionCategory("Monster_GameObject")]
    [Tooltip("Verification is anim plaing")]
    public class DestroyAllChildrenGO : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            int count = go.transform.childCount;
            if (count > 0)
            {
                // Counting down from the last index keeps each GetChild index valid;
                // Object.Destroy takes effect later in the frame, so the children stay in the
                // hierarchy until then.
                for (int i = count-1; i >=0; i--)
                {
                    GameObject obj = go.transform.GetChild(i).gameObject;
                    Object.Destroy(obj);
                }
            }
            Finish();
        }
    }
}
