/*
 * Counts the direct children of the owner or a chosen GameObject, writes that count into an FSM
 * int, and finishes in the same frame it enters.
 */
using UnityEngine;
using HutongGames.Extensions;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.GameObject)]
    [Tooltip("Gets the number of children that a GameObject has.")]
    public class GetChildCount : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject to test.")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [Tooltip("Store the number of children in an int variable.")]
        [UIHint(UIHint.Variable)]
        public FsmInt storeResult;

        public override void Reset()
        {
            gameObject = null;
            storeResult = null;
        }

        public override void OnEnter()
        {
            DoGetChildCount();

            Finish();
        }

        void DoGetChildCount()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            // GetOwnerDefaultTarget resolves either the FSM owner or the object set in the field.
            // When it yields null, the stored int keeps its earlier value. Grandchildren are not
            // counted.
            if (go == null) return;

            storeResult.Value = go.transform.childCount;
        }
    }
}
