/*
 * Reads the main camera's orthographic half-extents, its aspect and its position into FSM
 * variables, all in one frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Monster_Camera")]
    public class GetMainCameraParam : FsmStateAction
    {
        public FsmFloat XSize;
        public FsmFloat YSize;
        public FsmFloat aspect;
        public FsmVector3 Pos;

        public override void OnEnter()
        {
            Camera cam = Camera.main;
            // Half-width is orthographicSize times aspect, so size 5 at aspect 1.6 gives 8 units.
            XSize.Value = cam.orthographicSize * cam.aspect;
            YSize.Value = cam.orthographicSize;
            aspect.Value = cam.aspect;
            Pos.Value = cam.gameObject.transform.position;
            Finish();
        }
    }
}
