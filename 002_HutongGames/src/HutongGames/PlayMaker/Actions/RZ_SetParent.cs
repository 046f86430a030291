/*
 * Reparents a game object under another object's transform, or to the scene root when the parent
 * field resolves to no object. It can then zero the local position and local rotation. It does
 * nothing if the object to move does not resolve, and it finishes in OnEnter in every case.
 */
#region Using Directives

using System;
using UnityEngine;

#endregion

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Samdana")]
    [Tooltip("Sets the Parent of a Game Object.")]
    public class RZ_SetParent : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The Game Object to parent.")]
        public FsmOwnerDefault gameObject;

        [Tooltip("The new parent for the Game Object.")]
        public FsmOwnerDefault parent;

        [Tooltip("Set the local position to 0,0,0 after parenting.")]
        public FsmBool resetLocalPosition;

        [Tooltip("Set the local rotation to 0,0,0 after parenting.")]
        public FsmBool resetLocalRotation;

        public override void Reset()
        {
            // Sets every field back to null, the state a freshly reset action starts from.
            gameObject = null;
            parent = null;
            resetLocalPosition = null;
            resetLocalRotation = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                // Assigning Transform.parent keeps the world position, so the local values change.
                // The reset options below let the object snap to the parent's origin and
                // orientation instead.
                go.transform.parent = Fsm.GetOwnerDefaultTarget(parent) == null ? null : Fsm.GetOwnerDefaultTarget(parent).transform;
                if (resetLocalPosition.Value)
                {
                    // Zeroing after reparenting places the object at the new parent's origin, or
                    // at the world origin when it has no parent.
                    go.transform.localPosition = Vector3.zero;
                }
                if (resetLocalRotation.Value)
                {
                    go.transform.localRotation = Quaternion.identity;
                }
            }
            Finish();
        }
    }
}
