/*
 * Sets the alpha of the material color on a target's MeshRenderer, and optionally on all of its
 * descendants, once or every frame. The target transform is resolved in OnEnter and reused by
 * OnUpdate.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RM_SetAlpha : FsmStateAction
    {
        public FsmOwnerDefault owner;

        public FsmFloat alpha;

        public FsmBool everyFrame;

        /// <summary>
        /// Defaults to true, so descendants are included unless this is turned off.
        /// </summary>
        public FsmBool isRecursive = true;

        private Transform tr;

        /// <summary>
        /// Only objects with a MeshRenderer whose material has a _Color property are changed, and
        /// their red, green and blue are kept.
        /// </summary>
        private void SetAlpha(Transform trans)
        {
            var mr = trans.GetComponent<MeshRenderer>();
            if (mr != null && mr.material.HasProperty("_Color"))
            {
                Color tempColor = mr.material.color;
                tempColor.a = alpha.Value;
                mr.material.color = tempColor;
            }
        }

        /// <summary>
        /// Walks the whole hierarchy below trans, depth first.
        /// </summary>
        public void RecursiveSetAlpha(Transform trans)
        {
            SetAlpha(trans);
            for (int i = 0; i < trans.childCount; i++)
            {
                SetAlpha(trans.GetChild(i));
                RecursiveSetAlpha(trans.GetChild(i));
            }
        }

        public override void OnEnter()
        {
            // Any exception, such as one from a missing target, finishes the action without
            // applying alpha.
            try
            {
                tr = base.Fsm.GetOwnerDefaultTarget(owner).transform;
                if (!tr)
                {
                    base.Finish();
                }
                // Alpha is clamped to 0..1 and written back to the variable, so 1.4 becomes 1 and
                // -0.2 becomes 0.
                if (alpha.Value > 1f)
                {
                    alpha.Value = 1f;
                }
                if (alpha.Value < 0f)
                {
                    alpha.Value = 0f;
                }
                if (isRecursive.Value)
                {
                    RecursiveSetAlpha(tr);
                }
                else
                {
                    SetAlpha(tr);
                }
            }
            catch
            {
                base.Finish();
                return;
            }

            if (!everyFrame.Value)
            {
                base.Finish();
            }
        }

        public override void OnUpdate()
        {
            // No clamping happens here, so a value changed out of range after entry is applied as
            // it is.
            if (isRecursive.Value)
            {
                RecursiveSetAlpha(tr);
            }
            else
            {
                SetAlpha(tr);
            }
        }
    }
}
