/*
 * Stores a random child of the owner target into storeResult. With noRepeat, it avoids child
 * indices already handed out until all have been used. The record of used indices lives in a
 * field, so it carries over between entries of the state.
 */
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RZ_GetRandomChild : FsmStateAction
    {

        public override void OnEnter()
        {
            this.DoGetRandomChild();
            this.Finish();
        }

        private void DoGetRandomChild()
        {
            GameObject ownerDefaultTarget = this.Fsm.GetOwnerDefaultTarget(this.gameObject);

            if (ownerDefaultTarget == null)
            {
                return;
            }

            // With no target or no children, storeResult is left unchanged.
            if (ownerDefaultTarget.transform.childCount == 0)
            {
                return;
            }
            if (noRepeat.Value == false)
            {
                // Random.Range with ints excludes the upper bound, so the index runs from 0 to
                // childCount - 1.
                this.storeResult.Value = (this.tempGO = ownerDefaultTarget.transform.GetChild(UnityEngine.Random.Range(0, ownerDefaultTarget.transform.childCount)).gameObject);
            }
            else
            {
                // Retries until an unused index turns up. Once every index has been used, the
                // record is cleared so a new round of picks can begin.
                if (tempInt.Count >= ownerDefaultTarget.transform.childCount)
                {
                    // With 3 children, picks such as 2, 0 and 1 fill the list, and the next call
                    // clears it before drawing. The >= test also clears it if children were
                    // removed.
                    tempInt.Clear();
                }
                // This loop ends because the list was cleared above when it held every index, so
                // at least one index is always free.
                do
                {
                    index = UnityEngine.Random.Range(0, ownerDefaultTarget.transform.childCount);
                    tempGO = ownerDefaultTarget.transform.GetChild(index).gameObject;
                }
                while (tempInt.Contains(index));
                
                    this.storeResult.Value = this.tempGO;
            }
            tempInt.Add(index);

        }

        public FsmOwnerDefault gameObject;
        public FsmBool noRepeat;
        public FsmGameObject storeResult;
        private GameObject tempGO;
        /// <summary>
        /// These are the indices already picked in the current round.
        /// </summary>
        private List<int> tempInt = new List<int>();
        private int index;
    }
}
