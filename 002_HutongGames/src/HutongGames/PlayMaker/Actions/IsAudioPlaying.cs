/*
 * PlayMaker action that destroys its owner object once the owner's audio stops. On entering, a
 * playing source makes the action remember the owner, while a source that is already silent gets
 * the owner destroyed at once. From then on each update checks the source and destroys the
 * remembered object when playback ends.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FF2_Dev")]
    public class IsAudioPlaying : FsmStateAction
    {
        public FsmOwnerDefault owner;

        GameObject _go;

        AudioSource audioSource;


        public override void OnEnter()
        {
            var objFsm =  Fsm.GetOwnerDefaultTarget(owner);

            audioSource = objFsm.GetComponent<AudioSource>();

            if (audioSource != null)
            {
                if (audioSource.isPlaying)
                {
                    _go = objFsm;

                }
                else
                {
							UnityEngine.Object.Destroy(objFsm);
                }
            }
            

        }

        /// <summary>
        /// Finish is never called, so this runs every frame while the state is active.
        /// </summary>
        public override void OnUpdate()
        {


            // audioSource stays null when the owner has no AudioSource.
            if (audioSource.isPlaying == false)
            {
			UnityEngine.Object.Destroy(_go);
            }

        }


    }
}
