/*
 * Plays an AudioClip taken from an FSM object variable through ScenarioUtils.PlaySound. It then
 * either finishes at once or, with waitForEnd, waits until the sound stops. The AudioSource from
 * the play call is kept in a field so OnUpdate can poll it.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("BabyWizard")]
	[Tooltip("Plays an Audio Clip at a position defined by a Game Object or Vector3. If a position is defined, it takes priority over the game object. This action doesn't require an Audio Source component, but offers less control than Audio actions.")]
	public class RM_PlaySound : FsmStateAction
	{
		public FsmOwnerDefault gameObject;

		[RequiredField]
		[ObjectType(typeof(AudioClip))]
		[Title("Audio Clip")]
		public FsmObject clip;

		private        AudioSource audioSource;

		[HasFloatSlider(0.0f, 1.0f)]
		public FsmFloat volume = 1f;
		public FsmFloat speed  = 1f;
		public FsmBool  loop = false;
		public FsmBool  waitForEnd = false;

		public override void Reset()
		{
			gameObject = null;
			clip       = null;
			volume     = 1f;
			speed      = 1f;
			loop       = false;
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
			AudioClip var = this.clip.Value as AudioClip;
			// A null or non-AudioClip value logs a warning and leaves audioSource null, which
			// OnUpdate treats as already stopped.
			if (var == null)
			{
				LogWarning("Missing Audio Clip!");
				return;
			}

            this.audioSource = ScenarioUtils.PlaySound(var, this.volume.Value, this.speed.Value, false, this.loop.Value).source;
            // The source is moved to the main camera's position whatever gameObject holds.
            this.audioSource.transform.position = Camera.main.transform.position;
		}

		public override void OnUpdate()
		{
            // A looping source keeps playing, so with loop and waitForEnd both on this check does
            // not finish the action while it loops.
            if (this.waitForEnd.Value && (this.audioSource == null || !this.audioSource.isPlaying))
            {
                this.Finish();
            }
        }
    }
}
