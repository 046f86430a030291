/*
 * Looks up a clip by name and plays it through ScenarioUtils.PlaySound, then sends startEvent at
 * once. OnUpdate counts elapsed time against the clip length to send finishEvent.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Monster_Audio")]
    public class PlayAudioClip : FsmStateAction
    {
        public FsmString clipName;
        public FsmFloat volume=1;
        public FsmFloat speed=1;
        public FsmEvent startEvent;
        public FsmEvent finishEvent;

        private float length;
        private float time;

        public override void OnEnter()
        {
            AudioClip clip = AN_SoundLoader.GetAudioclip(clipName.Value);
            // An unknown clip name ends the action with neither event sent.
            if (clip == null)
            {
                Finish();
                return;
            }
            length = clip.length;
            time = 0;            
            ScenarioUtils.PlaySound(clip	,volume.Value,speed.Value,false,false);            
            Fsm.Event(startEvent);
			if (finishEvent == null) Finish ();       
        }

        public override void OnUpdate()
        {
            // Elapsed time grows by frame time without using speed. The finish point is therefore
            // clip.length seconds whatever playback speed was requested.
            time += Time.deltaTime;
            if (time > length)
            {
                if (finishEvent != null) Fsm.Event(finishEvent);//отправляю евент что звук проигран
                Finish();
            }
        }
    }
}
