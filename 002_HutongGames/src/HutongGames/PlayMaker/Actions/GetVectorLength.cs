/*
 * Writes the Euclidean length of a Vector3 into an FSM float once, on entering the state.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Vector3)]
    [Tooltip("Get Vector3 Length.")]
    public class GetVectorLength : FsmStateAction
    {
        public FsmVector3 vector3;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmFloat storeLength;

        public override void Reset()
        {
            vector3 = null;
            storeLength = null;
        }

        public override void OnEnter()
        {
            DoVectorLength();
            Finish();
        }

        void DoVectorLength()
        {
            // If either field is null the result is left as it was. For example, (3, 4, 0) stores
            // 5.
            if (vector3 == null) return;
            if (storeLength == null) return;

            storeLength.Value = vector3.Value.magnitude;
        }
    }
}
