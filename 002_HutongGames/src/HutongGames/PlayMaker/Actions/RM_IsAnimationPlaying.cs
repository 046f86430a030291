/*
 * Reports into a bool variable whether the legacy Animation component on a target object is
 * playing, once or each frame. The component is looked up once in OnEnter and reused by every
 * later check.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RM_IsAnimationPlaying : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault animObj;

        [RequiredField]
        public FsmBool isPlaying;

        public FsmBool everyFrame;

        private GameObject _go;

        private Animation _animation;

        public RM_IsAnimationPlaying()
        {
            isPlaying = new FsmBool
            {
                UseVariable = true
            };
        }

        /// <summary>
        /// With no cached Animation component the result is false; otherwise it is the component's
        /// isPlaying, which is true while any clip plays.
        /// </summary>
        public void DoCheckIsAnimationPlaying()
        {
            if (_animation != null)
            {
                isPlaying.Value = _animation.isPlaying;
            }
            else
            {
                isPlaying.Value = false;
            }
        }

        public override void OnEnter()
        {
            if (animObj != null)
            {
                _go = base.Fsm.GetOwnerDefaultTarget(animObj);
                // Calling GetComponent on a null target throws, so the catch turns a missing
                // object into a null component and therefore a false result.
                try
                {
                    _animation = _go.GetComponent<Animation>();
                }
                catch
                {
                    _animation = null;
                }
            }
            else
            {
                isPlaying.Value = false;
                base.Finish();
            }

            DoCheckIsAnimationPlaying();

            if (everyFrame.Value == false)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoCheckIsAnimationPlaying();
        }
    }
}
