using HutongGames.PlayMaker;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FF2_Velverel")]
    public class RZ_GetChildNum : FsmStateAction
    {
        public override void Reset()
        {
            this.gameObject = null;
            this.childIndex = (FsmInt)0;
            this.store = null;
        }
        /// <summary>
        /// A missing target stores null.
        /// </summary>
        public override void OnEnter()
        {
            this.i = 0;
            try
            {
                this.store.Value = this.DoGetChildNum(base.Fsm.GetOwnerDefaultTarget(this.gameObject));
            }
            catch
            {
            }
            if (!this.WaitAnyFrames.Value)
            {
                base.Finish();
            }
        }
        private GameObject DoGetChildNum(GameObject go)
        {
            // With no children, a NoChildren event is sent if one is set. Either way null is
            // stored.
            if (go == null)
            {
                return null;
            }
            if (go.transform.childCount == 0)
            {
                if (this.NoChildren != null && this.NoChildren.Name != string.Empty)
                {
                    base.Fsm.Event(this.NoChildren);
                    return null;
                }
                return null;
            }
            else
            {
                if (!(go == null))
                {
                    // The index wraps with modulo: index 7 with 3 children picks child 1. A
                    // negative index makes a negative remainder and GetChild throws.
                    return go.transform.GetChild(this.childIndex.Value % go.transform.childCount).gameObject;
                }
                return null;
            }
        }
        /// <summary>
        /// When WaitAnyFrames is set, the lookup runs once more on the fifth update after each entry,
        /// for children that appear after entry, and the action then finishes.
        /// </summary>
        public override void OnUpdate()
        {
            if (this.WaitAnyFrames.Value)
            {
                this.i++;
                if (this.i == 5)
                {
                    this.store.Value = this.DoGetChildNum(base.Fsm.GetOwnerDefaultTarget(this.gameObject));
                    base.Finish();
                }
            }
        }
        [Tooltip("The GameObject to search.")]
        [RequiredField]
        public FsmOwnerDefault gameObject;
        [Tooltip("The index of the child to find.")]
        [RequiredField]
        public FsmInt childIndex;
        public FsmEvent NoChildren;
        [Tooltip("Store the child in a GameObject variable.")]
        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmGameObject store;
        public FsmBool WaitAnyFrames;
        private int i;
    }
}
