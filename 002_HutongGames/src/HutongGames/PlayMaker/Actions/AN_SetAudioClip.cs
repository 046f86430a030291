/*
 * Replaces the clip on the owner's AudioSource with one loaded by AN_SoundLoader from
 * audioClipPath. The source is disabled during the swap and re-enabled only if it was enabled
 * before. An owner without an AudioSource is left untouched.
 */
using UnityEngine;

/// <summary>
/// Set new audioClip for some GameObject.
/// </summary>
namespace HutongGames.PlayMaker.Actions
{

    public class AN_SetAudioClip : FsmStateAction
    {
        public FsmOwnerDefault owner;
        public FsmString audioClipPath;

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(owner);

            AudioSource au = go.GetComponent<AudioSource>();

            // Captured before disabling, so the restore at the end matches the original state
            // rather than the forced false.
            var isEnable = au != null && au.enabled;

            if (au != null)
            {
                au.enabled = false;
            }

            if (au != null)
            {
                au.clip = AN_SoundLoader.GetAudioclip(audioClipPath.Value);
            }

            if (isEnable)
            {
                au.enabled = true;
            }

            Finish();

        }
    }
}
