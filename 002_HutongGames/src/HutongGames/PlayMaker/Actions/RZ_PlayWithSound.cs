/*
 * Starts a named clip on a target's Animation component through Anim.PlayWithSound and pairs it
 * with a sound whose key is the highLowMedium prefix plus the clip name. OnEnter either starts at
 * once or, when NeedToWaitForEndPrevAnim is set and something is already playing, leaves the start
 * to OnUpdate, which checks the component each frame. After starting, the action sends
 * StartedEvent, and once the component stops playing it sends finishEvent and finishes. OnExit
 * restores the designer's wait flag, can stop the clip and destroys a looping sound's object.
 */
using System;
using Beldero.Utils;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FF2_Tomsas")]
	[Tooltip("Not Work With -1 Speed!!!")]
	public class RZ_PlayWithSound : FsmStateAction
	{
		private void StartClip(GameObject Obj, string ClipName, float Speed, WrapMode wrapmode)
		{
			// animstarted lets OnUpdate read a stopped component as the end of this clip rather
			// than one that has not started yet.
			this.LastAnim = Anim.PlayWithSound(Obj, ClipName, Speed, false, wrapmode, 1f, null, this.LoopMode.Value);
			this.animstarted = true;
			// If a source for this clip already sits under the camera, it takes this volume
			// instead of a second copy being started.
			if (Camera.main.gameObject.transform.Find("Audio:" + this.highLowMedium.Value + ClipName) && this.checkSimilarSounds.Value)
			{
				this.audioSourceGO = Camera.main.transform.Find("Audio:" + this.highLowMedium.Value + ClipName).gameObject;
				this.audioSourceGO.GetComponent<AudioSource>().volume = this.audioVolume.Value;
				return;
			}
			// The key matches the child-name suffix searched for above: prefix 'High' and clip
			// 'jump' give the asset 'Highjump' and the child 'Audio:Highjump'.
			AudioClip audioclip = AN_SoundLoader.GetAudioclip(this.highLowMedium.Value + ClipName);
			if (audioclip)
			{
				// The sound loops only with WrapMode.Loop; its object is kept so that OnExit can
				// destroy it.
				this.audioSourceGO = Audio.PlaySound(audioclip, this.audioVolume.Value, 1f, false, wrapmode == WrapMode.Loop, null, null).source.transform.gameObject;
			}
		}

		public override void OnEnter()
		{
			this.animstarted = false;
			// OnUpdate flips NeedToWaitForEndPrevAnim, so the designer's value is saved here and
			// restored in OnExit.
			this.storeNeedToWait = this.NeedToWaitForEndPrevAnim.Value;
			this.DoPlayAnimation();
		}

		private void DoPlayAnimation()
		{
			this.go = base.Fsm.GetOwnerDefaultTarget(this.gameObject);
			if (!this.go.GetComponent<Animation>() && !this.go.GetComponent<Animator>())
			{
				Debug.LogError("Havent Animation/Animator Component! obj.name = " + this.go.name + "animClipName = " + this.animName.Value + "fsmOwnerName = " + base.Fsm.OwnerName);
				base.Finish();
				return;
			}
			// Sets the component's default wrap mode to Once; the clip's own wrap mode is passed
			// separately to StartClip.
			this.go.GetComponent<Animation>().wrapMode = WrapMode.Once;
			if (this.go == null || string.IsNullOrEmpty(this.animName.Value))
			{
				base.Finish();
				return;
			}
			if (string.IsNullOrEmpty(this.animName.Value))
			{
				base.LogWarning("Missing animName!");
				base.Finish();
				return;
			}
			if (this.go.GetComponent<Animation>() == null)
			{
				base.LogWarning("Missing animation component!");
				base.Finish();
				return;
			}
			this.anim = this.go.GetComponent<Animation>()[this.animName.Value];
			if (this.anim == null)
			{
				base.LogWarning("Missing animation: " + this.animName.Value);
				base.Finish();
				return;
			}
			WrapMode wrapMode;
			if (!this.LoopMode.Value)
			{
				wrapMode = WrapMode.Once;
			}
			else
			{
				wrapMode = WrapMode.Loop;
			}
			// When waiting is requested and the component is busy, nothing starts here, and
			// OnUpdate starts the clip later.
			if (!this.NeedToWaitForEndPrevAnim.Value || !this.go.GetComponent<Animation>().isPlaying)
			{
				this.StartClip(this.go, this.animName.Value, this.Speed.Value, wrapMode);
				// Abs keeps the value non-negative for reverse speeds: a time of 0.5 at speed -2
				// gives 0.25.
				this.prevAnimtTime = this.anim.time / Mathf.Abs(this.Speed.Value);
				base.Fsm.Event(this.StartedEvent);
				// With neither event set there is nothing to wait for, so the action ends right
				// after starting.
				if (this.StartedEvent == null && this.finishEvent == null)
				{
					base.Finish();
				}
			}
		}

		public override void OnUpdate()
		{
			// Both are set only after DoPlayAnimation got past its checks; before that there is
			// nothing to check.
			if (this.go == null || this.anim == null)
			{
				return;
			}
			if (!this.go.GetComponent<Animation>().isPlaying && this.animstarted)
			{
				base.Fsm.Event(this.finishEvent);
				base.Finish();
				return;
			}
			if (this.NeedToWaitForEndPrevAnim.Value && !this.go.GetComponent<Animation>().isPlaying)
			{
				WrapMode wrapMode;
				if (!this.LoopMode.Value)
				{
					wrapMode = WrapMode.Once;
				}
				else
				{
					wrapMode = WrapMode.Loop;
				}
				this.StartClip(this.go, this.animName.Value, this.Speed.Value, wrapMode);
				// Setting the flag to false stops this deferred-start branch from running again
				// while the state stays active.
				this.NeedToWaitForEndPrevAnim.Value = !this.NeedToWaitForEndPrevAnim.Value;
				this.prevAnimtTime = this.anim.time / Mathf.Abs(this.Speed.Value);
				base.Fsm.Event(this.StartedEvent);
				if (this.finishEvent == null)
				{
					base.Finish();
				}
			}
		}

		public override void OnExit()
		{
			this.NeedToWaitForEndPrevAnim.Value = this.storeNeedToWait;
			if (this.stopOnExit)
			{
				this.StopAnimation();
			}
			// Only a looping sound is destroyed; a one-shot sound is left to play out.
			if (this.LoopMode.Value && this.audioSourceGO)
			{
				UnityEngine.Object.Destroy(this.audioSourceGO);
			}
		}

		private void StopAnimation()
		{
			if (this.go != null && this.go.GetComponent<Animation>() != null)
			{
				this.go.GetComponent<Animation>().Stop(this.animName.Value);
			}
		}

		private AnimBasic LastAnim;

		[Tooltip("Game Object to play the animation on.")]
		[RequiredField]
		public FsmOwnerDefault gameObject;

		[Tooltip("The name of the animation to play.")]
		[UIHint(UIHint.Animation)]
		public FsmString animName;

		[Tooltip("Event to send when the animation is finished playing. NOTE: Not sent with Loop or PingPong wrap modes!")]
		public FsmEvent finishEvent;

		[Tooltip("Event to send when the animation loops. If you want to send this event to another FSM use Set Event Target. NOTE: This event is only sent with Loop and PingPong wrap modes.")]
		public FsmEvent StartedEvent;

		[Tooltip("true == loop;false == onse")]
		public FsmBool LoopMode;

		public FsmBool Identifier;

		public FsmString highLowMedium;

		public FsmFloat Speed = 1f;

		public FsmFloat audioVolume = 1f;

		public FsmBool NeedToWaitForEndPrevAnim = false;

		private bool animstarted;

		public FsmBool checkSimilarSounds = true;

		[Tooltip("Stop playing the animation when this state is exited.")]
		public bool stopOnExit;

		private GameObject go;

		private bool storeNeedToWait;

		private AnimationState anim;

		private float prevAnimtTime;

		private GameObject audioSourceGO;
	}
}
