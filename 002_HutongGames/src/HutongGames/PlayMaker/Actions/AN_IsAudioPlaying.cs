/*
 * Looks for an AudioSource on the AudioController instance's object whose clip name equals
 * SoundName, then sends hasSound or hasNoSound. It matches the clip name only and does not check
 * whether the source is playing. When the chosen event is null, the action just finishes.
 */
using UnityEngine;
using Beldero.Utils;

namespace HutongGames.PlayMaker.Actions
{
    public class AN_IsAudioPlaying : FsmStateAction
    {
        public FsmOwnerDefault owner;

        public FsmString SoundName;

        public FsmEvent hasSound;

        public FsmEvent hasNoSound;

        
        public override void OnEnter()
        {
            foreach (AudioSource _audio in AudioController.Instance.transform.GetComponents<AudioSource>())
            {
                // The first match wins, and the return stops the search so hasNoSound is not sent
                // afterwards.
                if (_audio.clip.name == SoundName.Value)
                {
                    if(hasSound != null)
                    {
                        Fsm.Event(hasSound);
                    }
                    else
                    {
                        Finish();
                    }
                    return;
                }
            }

            if (hasNoSound != null)
            {
                Fsm.Event(hasNoSound);
            }
            else
            {
                Finish();
            }
            return;
        }
    }
}
