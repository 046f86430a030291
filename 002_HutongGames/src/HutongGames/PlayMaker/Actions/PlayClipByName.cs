/*
 * A PlayMaker action that looks up an audio clip by name and plays it with the given volume and
 * speed. When a finish event is set, it waits for the clip's length and then sends that event.
 * When no clip is found, it sends the no-clip event or finishes.
 */
using FunnyFoods;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Velverel/FunnyFoods2+")]
	public class PlayClipByName : FsmStateAction
	{
		public FsmString clipName;
        
        /// <summary>
        /// Громкость
        /// </summary>
        public FsmFloat volume = 1f;

        public FsmFloat speed = 1f;

        public FsmEvent finishEvent;

        public FsmEvent noClipEvent;

		private float length;
		private float time;

		public override void OnEnter()
		{
            // Any exception from loading or playing is swallowed, and the finish-event check below
            // still runs.
            try
            {
                AudioClip audioClip = AN_SoundLoader.GetAudioclip(clipName.Value);

                if (audioClip == null)
                {
                    if (noClipEvent != null)
                    {
                        Fsm.Event(noClipEvent);
                    }
                    else
                    {
                        Finish();
                    }
                }
                else
                {
                    this.length = audioClip.length;
                    this.time = 0f;
                    ScenarioUtils.PlaySound(audioClip, volume.Value, speed.Value);
                }
            }
            catch
            {
            }
            // With no finish event, the action finishes at once and the clip plays on without the
            // state waiting for it.
            if(finishEvent==null)
                Finish();
		}

		public override void OnUpdate()
		{
			// The wait compares against the clip's stored length whatever the speed. For example,
			// a 2-second clip ends the wait on the first frame past 2 seconds of game time.
			this.time += Time.deltaTime;
			if (this.time > this.length)
			{
                if (finishEvent != null)
                {
                    Fsm.Event(finishEvent);
                }

				Finish();
			}
		}
	}
}
