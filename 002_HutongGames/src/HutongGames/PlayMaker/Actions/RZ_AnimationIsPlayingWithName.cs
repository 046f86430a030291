/*
 * A PlayMaker action that checks whether a named clip is playing on an object's Animation
 * component and sends either the playing or the not-playing event.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FF2_Velverel")]
    [Tooltip("Is animation is playing by name?")]
    public class RZ_AnimationIsPlayingWithName : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault animObj;

        public FsmEvent isPlaying;

        public FsmEvent isNotPlaying;

        public FsmString AnimName;

        public FsmBool everyFrame;

        private GameObject _go;
        private Animation _animation;
        /// <summary>
        /// An empty name ends the action. An empty name or a missing Animation component sends no
        /// event at all.
        /// </summary>
        public void DoCheckIsAnimationPlaying()
        {
            if (_animation != null)
            {
                if(AnimName.Value != string.Empty)
                {
                   if(_animation.IsPlaying(AnimName.Value))
                   {
                       Fsm.Event(isPlaying);
                   }
                    else
                    {
                        Fsm.Event(isNotPlaying);
                    }
                }
                else
                {
                    Finish();
                }
            }
        }

        public override void OnEnter()
        {
            if (animObj != null)
            {
                _go = Fsm.GetOwnerDefaultTarget(animObj);
                // The component is looked up once on entry, and later checks reuse it.
                _animation = _go.GetComponent<Animation>();
            }
            else
            {
                Finish();
            }
            DoCheckIsAnimationPlaying();
            
            if (!everyFrame.Value)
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
