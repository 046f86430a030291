/*
 * Looks up an AudioClip by name through AN_SoundLoader and plays it through
 * ScenarioUtils.PlaySound. It finishes at once or, with waitForEnd, once the AudioSource stops
 * playing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Plays an Audio Clip at a position defined by a Game Object or Vector3. If a position is defined, it takes priority over the game object. This action doesn't require an Audio Source component, but offers less control than Audio actions.")]
    public class RM_PlaySoundByName : FsmStateAction
    {
        [RequiredField]
        [Title("Audio Clip")]
        public FsmString clipName;

        private AudioSource audioSource;

        [HasFloatSlider(0.0f, 1.0f)]
        public FsmFloat volume = 1f;
        public FsmFloat speed = 1f;
        public FsmBool loop = false;
        public FsmBool waitForEnd = false;

        /// <summary>
        /// Reset restores the playback settings only; clipName keeps its value.
        /// </summary>
        public override void Reset()
        {
            volume = 1f;
            speed = 1f;
            loop = false;
            waitForEnd = false;
        }

        public override void OnEnter()
        {
            DoPlaySound();
            if (!waitForEnd.Value)
            {
                Finish();
            }
        }

        void DoPlaySound()
        {
            AudioClip var = AN_SoundLoader.GetAudioclip(clipName.Value);
            // A failed lookup logs a warning and finishes here, so the state does not wait on a
            // sound that never started.
            if (var == null)
            {
                LogWarning("Missing Audio Clip!");
                Finish();
                return;
            }

            // The returned source is kept so OnUpdate can poll isPlaying, and it is placed at the
            // main camera's position.
            this.audioSource = ScenarioUtils.PlaySound(var, this.volume.Value, this.speed.Value, false, this.loop.Value).source;
            this.audioSource.transform.position = Camera.main.transform.position;
        }

        public override void OnUpdate()
        {
            // A looping source stays playing, so with loop and waitForEnd both on the action does
            // not finish by itself.
            if (this.waitForEnd.Value && !this.audioSource.isPlaying)
            {
                this.Finish();
            }
        }
    }
}
