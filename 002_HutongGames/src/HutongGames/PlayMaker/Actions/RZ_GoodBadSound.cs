/*
 * Plays one clip picked at random from a fixed good list or bad list, loaded from a path that
 * starts with the Language folder. Before playing, it destroys main-camera children whose names
 * are "Audio:" plus any listed sound. With ClearGoodBadSounds set, it only does that clearing.
 * When a clip plays, OnUpdate adds frame time against the clip length, then sends finishEvent and
 * finishes. Without a finishEvent, the action finishes right after starting playback.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FF2_Dana")]
    public class RZ_GoodBadSound : FsmStateAction
    {
        private float length;
        private float time;
        string Sound;

        /// <summary>
        /// Rebuilt on every OnEnter. ClearOldAudio reads both lists, so they must be filled before
        /// it runs, including on the clear-only path.
        /// </summary>
        string[] good, bad;

        public GoodOrBad GoodOrBadValue;
        public FsmString Language;
        public FsmEvent finishEvent;

        public FsmFloat volume = 1;
        public FsmFloat speed = 1;
        public FsmBool ClearGoodBadSounds;

        public override void OnEnter()
        {
            good = new string[]
            {
                "R_011",
                "R_022",
                "R_033",
                "R_044",
                "R_055",
                "R_066",
                "R_077",
                "R_088",
                "R_099",
                "R_100",
            };

            bad = new string[]
            {
                "W_011",
                "W_022",
                "W_033",
                "W_044",
                "W_055",
                "W_066",
                "W_077",
                "W_088",
            };

            // The clear-only path picks, loads and plays nothing.
            if (ClearGoodBadSounds.Value)
                ClearOldAudio();
            else
            {
                switch (GoodOrBadValue)
                {
                    case GoodOrBad.good:
                        {
                            // Random.Range with int bounds excludes the upper bound, so the 10
                            // good names give an index from 0 to 9.
                            int randomIndex = UnityEngine.Random.Range(0, good.Length);
                            Sound = good[randomIndex];
                        }
                        break;
                    case GoodOrBad.bad:
                        {
                            int randomIndex = UnityEngine.Random.Range(0, bad.Length);
                            Sound = bad[randomIndex];
                        }
                        break;
                }

                // Clearing runs after the pick, so a sound still playing from an earlier run is
                // removed before the new one starts.
                ClearOldAudio();

                // For example, Language "en" and the pick "R_033" load "en/R_033".
                AudioClip clip = AN_SoundLoader.GetAudioclip(Language.Value + "/" + Sound);
                if (clip == null)
                    Finish();
                else
                {
                    // length and time are what OnUpdate compares to decide when the clip is over.
                    length = clip.length;
                    time = 0;
                    Beldero.Utils.Audio.PlaySound(clip, volume.Value, speed.Value, false);
                }

                // Without an event to send there is nothing to wait for, so the action finishes
                // while the clip keeps playing.
                if (finishEvent == null)
                    Finish();
            }
        }

        void ClearOldAudio()
        {
            foreach (string sound in good)
            {
                // Destroy is deferred to the end of the frame, so the children being enumerated
                // are not removed during the loop.
                foreach (Transform t in Camera.main.gameObject.transform)
                {
                    if (t.name == "Audio:" + sound)
                        UnityEngine.Object.Destroy(t.gameObject);
                }
            }

            foreach (string sound in bad)
            {
                foreach (Transform t in Camera.main.gameObject.transform)
                {
                    if (t.name == "Audio:" + sound)
                        UnityEngine.Object.Destroy(t.gameObject);
                }
            }
        }

        public override void OnUpdate()
        {
            time += Time.deltaTime;
            // For example, a 1.2 s clip at 60 fps passes its length on about the 73rd update.
            if (time > length)
            {
                if (finishEvent != null)
                    Fsm.Event(finishEvent);
                Finish();
            }
        }
    }
}
