/*
 * Mirrors the held state of one mouse button into an FSM bool. It samples once on entering the
 * state and again every frame after, so the value is current from the first frame. It never
 * finishes by itself.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Input)]
    [Tooltip("Gets the pressed state of the specified Mouse Button and stores it in a Bool Variable. See Unity Input Manager doc.")]
    public class GetMouseButtonWithOnEnter : FsmStateAction
    {
        [RequiredField]
        public MouseButton button;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmBool storeResult;

        public override void Reset()
        {
            button = MouseButton.Left;
            storeResult = null;
        }

        public override void OnEnter()
        {
            // The enum value is cast to the int button index passed to InputMT.GetMouseButton.
            storeResult.Value = InputMT.GetMouseButton((int)button);
        }

        public override void OnUpdate()
        {
            storeResult.Value = InputMT.GetMouseButton((int)button);
        }
    }
}
