/*
 * Holds a state back from finishing for a random delay between fromTime and toTime, then finishes
 * and sends finishEvent. Invalid bounds or a zero delay send the event and finish at once in
 * OnEnter.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Delays a State from finishing by the random time, beetwen two numbers. NOTE: Other actions continue, but FINISHED can't happen before Time.")]
    public class RM_RandomWait : FsmStateAction
    {
        [RequiredField]
        public FsmFloat fromTime;

        [RequiredField]
        public FsmFloat toTime;

        public FsmEvent finishEvent;

        public bool realTime;

        private float startTime;

        private float timer;

        private float randTime;

        public override void Reset()
        {
            fromTime = 0f;
            toTime = 1.0f;
            finishEvent = null;
            realTime = false;
        }

        public override void OnEnter()
        {
            // A negative start, or a start above the end, counts as invalid; equal bounds are
            // allowed and give exactly that delay.
            if (fromTime.Value < 0f || fromTime.Value > toTime.Value)
            {
                Fsm.Event(finishEvent);
                Finish();
                return;
            }

            // The start time is recorded for realTime mode, which measures elapsed time
            // independently of Time.timeScale.
            startTime = FsmTime.RealtimeSinceStartup;

            // The float overload of Random.Range can return either bound, so bounds of 0 and 0
            // give the zero delay handled below.
            randTime = UnityEngine.Random.Range(fromTime.Value, toTime.Value);

            if (randTime == 0f)
            {
                Fsm.Event(finishEvent);
                Finish();
                return;
            }

            timer = 0f;
        }

        public override void OnUpdate()
        {
            if (realTime)
            {
                timer = FsmTime.RealtimeSinceStartup - startTime;
            }
            else
            {
                // This uses scaled time, so a timeScale of 0 stops the wait.
                timer += Time.deltaTime;
            }

            // Example: bounds 1 and 3 might draw 2.4, and the action finishes on the first frame
            // whose timer reaches 2.4.
            if (timer >= randTime)
            {
                Finish();

                // Send the event here, after Finish, so we can do a state change.
                if (finishEvent != null)
                {
                    Fsm.Event(finishEvent);
                }
            }
        }
    }
}
