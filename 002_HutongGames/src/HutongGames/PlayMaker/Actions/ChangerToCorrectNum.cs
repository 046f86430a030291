/*
 * Sets a random wait time that shrinks as CorrectNumber grows. On the first round, or with a
 * chance that also shrinks as it grows, it stores the owner's child named after the number
 * followed by _NUM.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Monster_GameObject")]
    [Tooltip("change to corr")]
    public class ChangerToCorrectNum : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;
        public FsmGameObject storeResult;
        [Tooltip("The Correct Number")]
        public FsmInt CorrectNumber;
        [Tooltip("The Wait Time")]
        public FsmFloat TimeForWait;
        [Tooltip("Bool for first round")]
        public FsmBool IsThisFirstRound = true;

        public override void OnEnter()
        {
            // E.g. CorrectNumber 5 gives 1.5 scaled by 0.8 to 1.2, so 1.2 to 1.8 seconds; it is
            // set even when no child is stored.
            TimeForWait.Value = (2-(CorrectNumber.Value*0.1f))*(0.8f+Random.value*0.4f);
            DoGetRandomChild();
            Finish();
        }


        private void DoGetRandomChild()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null)
            {
                return;
            }

            int childrenCount = go.transform.childCount;
            if (childrenCount == 0)
            {
                return;
            }
            // The chance is 0.6 minus 0.02 per unit, 0.5 for 5. The first-round flag forces one
            // pick and is then cleared; when no pick happens, storeResult keeps its old value.
            if ((Random.value < (0.6f - (CorrectNumber.Value * 0.02f))) || IsThisFirstRound.Value)
            {
                IsThisFirstRound.Value = false;
                GameObject randomChild = MgUnityExtension.FindChild(go, string.Empty +CorrectNumber.Value+"_NUM");
                if (randomChild)
                {
                    storeResult.Value = randomChild;
                }
            }
        }
    }
}
