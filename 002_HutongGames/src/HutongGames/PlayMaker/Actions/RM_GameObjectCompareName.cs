/*
 * Compares the names of two resolved game objects and reports the result both as a stored bool and
 * as one of two events. Both targets are resolved once in OnEnter, and with everyFrame the same
 * two objects are compared again on each update.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RM_GameObjectCompareName : FsmStateAction
    {
        public FsmOwnerDefault object1;

        public FsmOwnerDefault object2;

        public FsmEvent ifFalse;

        public FsmEvent ifTrue;

        public FsmBool storeResult;

        public bool everyFrame;

        private GameObject o1;

        private GameObject o2;

        /// <summary>
        /// A missing target counts as a mismatch, and names are compared with case-sensitive
        /// ordinal equality. A match finishes the action even when everyFrame is set. A mismatch
        /// sends ifFalse and keeps running, so in every-frame mode ifFalse repeats each frame until
        /// the names match.
        /// </summary>
        private void DoCompare()
        {
            if (o1 != null && o2 != null && o1.name == o2.name)
            {
                if (!storeResult.IsNone)
                {
                    storeResult.Value = true;
                }
                base.Fsm.Event(ifTrue);
                base.Finish();
            }
            else
            {
                if (!storeResult.IsNone)
                {
                    storeResult.Value = false;
                }
                base.Fsm.Event(ifFalse);
            }
        }

        public override void OnEnter()
        {
            o1 = base.Fsm.GetOwnerDefaultTarget(object1);
            o2 = base.Fsm.GetOwnerDefaultTarget(object2);
            DoCompare();
            if (!everyFrame)
            {
                base.Finish();
            }
        }

        public override void OnUpdate()
        {
            DoCompare();
        }
    }
}
