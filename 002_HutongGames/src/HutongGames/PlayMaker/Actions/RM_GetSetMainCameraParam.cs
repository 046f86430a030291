/*
 * Reads or writes the main camera's projection settings depending on the Get flag, then finishes.
 * Reading fills both OrthographicSize and Aspect; writing applies only OrthographicSize and
 * ignores Aspect.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MainCamera")]
    [Tooltip("Get or set main camera params.")]
    public class RM_GetSetMainCameraParam : FsmStateAction
    {
        [Tooltip("Is true: get main camera params, else: set camera params (orthographic size only).")]
        public FsmBool Get;

        [ActionSection ("Params")]
        public FsmFloat OrthographicSize;

        public FsmFloat Aspect;

        public RM_GetSetMainCameraParam()
        {
            // The implicit conversion to FsmBool makes a new action read by default.
            Get = true;
            OrthographicSize = new FsmFloat
            {
                UseVariable = true
            };
            Aspect = new FsmFloat
            {
                UseVariable = true
            };
        }

        public override void OnEnter()
        {
            // Camera.main resolves to the first enabled camera tagged MainCamera, so a scene
            // without one cannot be read or written here.
            if (Get.Value)
            {
                OrthographicSize.Value = Camera.main.orthographicSize;
                Aspect.Value = Camera.main.aspect;
            }
            else
            {
                Camera.main.orthographicSize = OrthographicSize.Value;
            }

            base.Finish();
        }
    }
}
