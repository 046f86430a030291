/*
 * A PlayMaker action that sends NotPlaying once the owner's AudioSource is not playing. It checks
 * on entry and then every frame while the state is active. When the owner has no AudioSource, it
 * sends the event immediately.
 */
using UnityEngine;

/// <summary>
/// Check playing some audio on GO.
/// </summary>
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FF2_TeamActions")]
    public class AN_IsAudioPlayingOnGO : FsmStateAction
    {
        public FsmOwnerDefault owner;
        GameObject _go;
        AudioSource audioSource;

        public FsmEvent NotPlaying;

        public override void OnEnter()
        {
            GameObject go = this.Fsm.GetOwnerDefaultTarget(this.owner);

            audioSource = go.GetComponent<AudioSource>();

            if (audioSource != null)
            {
                if (audioSource.isPlaying == false)
                {
                    Fsm.Event(NotPlaying);
                }
            }
            else
            {
                Fsm.Event(NotPlaying);
            }

        }


        /// <summary>
        /// Polls each frame using the audioSource found in OnEnter.
        /// </summary>
        public override void OnUpdate()
        {
            if (audioSource.isPlaying == false)
            {
                Fsm.Event(NotPlaying);
            }

        }

    }
}
