/*
 * Looks up a named audio clip through AN_SoundLoader, stores it in an FSM object variable and
 * finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("BabyWizard")]
    public class RM_GetAudioClip : FsmStateAction
    {
        public FsmString clipName;

        public FsmObject storeClip;

        public RM_GetAudioClip()
        {
            clipName = new FsmString
            {
                UseVariable = true
            };
            storeClip = new FsmObject
            {
                UseVariable = true
            };
        }

        public override void OnEnter()
        {
            AudioClip temp = AN_SoundLoader.GetAudioclip(clipName.Value);
            // When the lookup returns null, an unnamed clip of one sample, one channel and 44100
            // Hz is stored instead, so storeClip always ends up holding an AudioClip.
            storeClip.Value = (temp != null) ? temp : AudioClip.Create(string.Empty, 1, 1, 44100, false);
            base.Finish();
        }
    }
}
