/*
 * Copies a target game object's tag into a string variable, either once or on every frame when
 * everyFrame is set.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.GameObject)]
    [Tooltip("Gets a Game Object's Tag and stores it in a String Variable.")]
    public class RM_GetTag : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmString storeResult;

        public bool everyFrame;

        public override void Reset()
        {
            gameObject = null;
            storeResult = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            DoGetTag();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoGetTag();
        }

        /// <summary>
        /// The target is resolved again on each call, so a changed owner target is followed. With
        /// no target, the stored value is left as it was. Any exception thrown while reading the
        /// tag is caught, only the object's name is logged, and the stored value stays unchanged.
        /// </summary>
        private void DoGetTag()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);

            if (go == null)
            {
                return;
            }

            try
            {
                storeResult.Value = go.tag;
            }
            catch (Exception)
            {
                Debug.Log(go.name);
            }
        }
    }
}
