/*
 * Plays a named legacy Animation clip together with a matching sound. The sound is found by
 * prefixing a tag, either typed in or taken from the owner's tag, to the clip name. On entry the
 * clip either starts at once, or, when waitForEndAnim is set and the object is already animating,
 * the start is deferred to OnUpdate. OnUpdate sends finishEvent once the started animation stops.
 * OnExit restores the wait flag and can rewind the playing states and abort the sound.
 */
using UnityEngine;


using Beldero.Utils;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FF2_Syrador")]
    public class PlayWithSound : FsmStateAction
    {
        [RequiredField]
        [Tooltip("Game Object to play the animation on.")]
        public FsmOwnerDefault gameObject;

        [UIHint(UIHint.Animation)]
        [Tooltip("The name of the animation to play.")]
        public FsmString animationName;

        [Tooltip("Event to send when the animation is finished playing. " +
                    "NOTE: Not sent with Loop or PingPong wrap modes!")]
        public FsmEvent finishEvent;

        [Tooltip("Event to send when the animation loops. " +
                    "If you want to send this event to another FSM use Set Event Target. "+
                    "NOTE: This event is only sent with Loop and PingPong wrap modes.")]
        public FsmEvent startedEvent;

        public FsmFloat animationSpeed = 1f;

        public FsmFloat audioVolume = 1f;

        [Tooltip("true == loop; 0false == onse")]
        public FsmBool loopMode;

		public FsmBool waitForEndAnim = false;

		public FsmString tag;

		public FsmBool getOwnerTag = false;

		/// <summary>
		/// Holds waitForEndAnim as it was on entry. OnUpdate flips that shared FSM variable after a
		/// deferred start, and OnExit must put it back.
		/// </summary>
		bool storeNeedToWait;

		[Tooltip("Stop playing animation when this state is exited.")]
		public bool stopOnExit;
        /// <summary>
        /// Set only by StartClip, so an animation that was already playing before a deferred start
        /// is not mistaken for this clip finishing.
        /// </summary>
        bool animstarted;
        float prevAnimTime;
        GameObject go;
		GameObject audioSourceGO;
        AnimationState anim;
		AudioClip clip;

        Animation animComponent;

        public override void OnEnter()
        {
            animstarted = false;
			storeNeedToWait = waitForEndAnim.Value;
			DoPlayAnimation();
        }
		/// <summary>
		/// Starts the animation through Anim.PlayWithSound and marks it started. It then loads the
		/// sound named tag plus clip name, so tag "A" and clip "Idle" look up "AIdle". The sound
		/// loops only for WrapMode.Loop, and its source object is kept in audioSourceGO.
		/// </summary>
		private void StartClip(GameObject obj,string clipName,float speed,WrapMode wrapmode)
		{
			Anim.PlayWithSound (obj, clipName, speed,false,wrapmode,0f,null,loopMode.Value);
			animstarted = true;
			// With getOwnerTag set, the tag variable is overwritten with the FSM owner's tag
			// before the lookup.
			if (getOwnerTag.Value)
				tag.Value = Owner.tag;			
			clip = AN_SoundLoader.GetAudioclip (tag.Value + clipName);
			// When no clip is found, the animation plays without sound.
			if (clip)
				audioSourceGO = Beldero.Utils.Audio.PlaySound (clip, audioVolume.Value, speed,false,wrapmode== WrapMode.Loop).source.gameObject;


		}

        void DoPlayAnimation()
        {
            go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                animComponent = go.GetComponent<Animation>();
                if (animComponent != null)
                {
                    // The component wrap mode is reset to Once. The loop choice travels
                    // separately, as the mode passed to StartClip.
                    animComponent.wrapMode = WrapMode.Once;

                    if (string.IsNullOrEmpty(animationName.Value))
                    {
                        LogWarning("Missing animName or no GO!");
                        Finish();
                    }
                    
                    anim = animComponent[animationName.Value];

                    // A name the component does not contain ends the action before anything plays.
                    if (anim == null)
                    {
                        LogError("Missing animation: " + animationName.Value);
                        Finish();
						return;
                    }
					WrapMode mode = loopMode.Value ? WrapMode.Loop : WrapMode.Once; 
					// Deferred start: if any animation is playing now, nothing starts here.
					// OnUpdate starts the clip once the component falls idle.
					if (waitForEndAnim.Value)
						if (animComponent.isPlaying)
							return;
					StartClip (go, animationName.Value,animationSpeed.Value,mode);
                    prevAnimTime = anim.time / Mathf.Abs(animationSpeed.Value);

                    if (startedEvent != null) Fsm.Event(startedEvent);

					// A looping clip never stops by itself, so without a finishEvent the action
					// ends right after starting it.
					if(loopMode.Value && finishEvent == null) Finish();
                }
                else
                {
                    Debug.LogError("Havent Animation/Animator Component! obj.name = " + go.name + "animClipName = " + animationName.Value + "fsmOwnerName = " + Fsm.OwnerName);
                    Finish();
                }
            }
        }

        public override void OnUpdate()
        {			
            if (go == null || anim == null)
            {
                Finish();
                return;
            }

            // Because animstarted is only set by StartClip, this fires once the clip this action
            // started has stopped. It sends finishEvent if one is assigned, then finishes.
            if (!go.GetComponent<Animation>().isPlaying && animstarted)
            {
                if (finishEvent != null) Fsm.Event(finishEvent);
                Finish();
                return;
            }
			// Runs only while a deferred start is pending. After starting, the flag is inverted so
			// this branch does not repeat in later frames.
			if (waitForEndAnim.Value)
                if (!go.GetComponent<Animation>().isPlaying)
                {
					WrapMode mode = loopMode.Value ? WrapMode.Loop : WrapMode.Once;
					StartClip (go, animationName.Value,animationSpeed.Value, mode);					
                    waitForEndAnim.Value = !waitForEndAnim.Value;
                    prevAnimTime = anim.time / Mathf.Abs(animationSpeed.Value);

                    Fsm.Event(startedEvent);
                    if (finishEvent == null) Finish();
                }
        }


        public override void OnExit()
        {
			// Restores the FSM variable flipped in OnUpdate, so the next entry waits again.
			waitForEndAnim.Value = storeNeedToWait;
            if (stopOnExit)
			{
				StopAnimation ();
			}
        }

        /// <summary>
        /// For every state still playing, rewinds it to time 0, samples that pose onto the object
        /// and disables the state. This leaves the object on the clip's first frame. It then aborts
        /// the sound started in StartClip.
        /// </summary>
        void StopAnimation()
        {
            if (go != null && go.GetComponent<Animation>() != null)
            {
                var anim = go.GetComponent<Animation>();
                if (anim != null)
                {
                    foreach (AnimationState state in anim)
                    {
                        var animName = state.name;

                        if (anim.IsPlaying(animName))
                        {
                            anim[animName].time = 0;
                            anim[animName].enabled = true;
                            anim.Sample();
                            anim[animName].enabled = false;
                        }
                    }
                }
				Beldero.Utils.Audio.AbortSound (clip);
            }
        }


    }
}
