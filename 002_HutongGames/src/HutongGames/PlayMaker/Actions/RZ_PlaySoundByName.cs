/*
 * Plays a named clip loaded through AN_SoundLoader and places its audio source at the main camera.
 * It then finishes at once or, with waitForEnd, checks each frame until the source stops playing.
 */
using System;
using Beldero.Utils;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FF2_Tomas")]
	[Tooltip("Plays an Audio Clip at a position defined by a Game Object or Vector3. If a position is defined, it takes priority over the game object. This action doesn't require an Audio Source component, but offers less control than Audio actions.")]
	public class RZ_PlaySoundByName : FsmStateAction
	{
		public override void Reset()
		{
			this.volume = 1f;
			this.speed = 1f;
			this.loop = false;
			this.waitForEnd = false;
		}

		public override void OnEnter()
		{
			this.DoPlaySound();
			if (!this.waitForEnd.Value)
			{
				base.Finish();
			}
		}

		private void DoPlaySound()
		{
			AudioClip audioclip = AN_SoundLoader.GetAudioclip(this.clipName.Value);
			// A missing clip ends the action here, so no audio source is created or stored.
			if (audioclip == null)
			{
				base.Finish();
				return;
			}
			this.audioSource = Audio.PlaySound(audioclip, this.volume.Value, this.speed.Value, false, this.loop.Value, default(float?), null).source;
			// The source is placed at the main camera's current position, so Camera.main must
			// exist when the state is entered.
			this.audioSource.transform.position = Camera.main.transform.position;
		}

		public override void OnUpdate()
		{
			// isPlaying turns false when a non-looping clip ends, which releases the action; a
			// looping clip keeps it waiting.
			if (this.waitForEnd.Value && !this.audioSource.isPlaying)
			{
				base.Finish();
			}
		}

		[RequiredField]
		[Title("Audio Clip")]
		public FsmString clipName;

		[HasFloatSlider(0f, 1f)]
		public FsmFloat volume = 1f;

		public FsmFloat speed = 1f;

		public FsmBool loop = false;

		public FsmBool waitForEnd = false;

		private AudioSource audioSource;
	}
}
