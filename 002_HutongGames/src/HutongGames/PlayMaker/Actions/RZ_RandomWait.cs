/*
 * Holds a state for a random time between fromTime and toTime, then finishes and sends
 * finishEvent. Time is counted either from scaled frame deltas or from real time since startup.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FF2_Tomas")]
	[Tooltip("Delays a State from finishing by the random time, beetwen two numbers. NOTE: Other actions continue, but FINISHED can't happen before Time.")]
	public class RZ_RandomWait : FsmStateAction
	{
		public override void Reset()
		{
			this.fromTime = 0f;
			this.toTime = 1f;
			this.finishEvent = null;
			this.realTime = false;
		}

		public override void OnEnter()
		{
			// A negative start or a reversed range skips the wait and fires finishEvent at once.
			if (this.fromTime.Value < 0f || this.fromTime.Value > this.toTime.Value)
			{
				base.Fsm.Event(this.finishEvent);
				base.Finish();
				return;
			}
			this.startTime = FsmTime.RealtimeSinceStartup;
			this.randTime = UnityEngine.Random.Range(this.fromTime.Value, this.toTime.Value);
			// A draw of zero, as with a range of 0 to 0, also ends the action immediately.
			if (this.randTime == 0f)
			{
				base.Fsm.Event(this.finishEvent);
				base.Finish();
				return;
			}
			this.timer = 0f;
		}

		public override void OnUpdate()
		{
			if (this.realTime)
			{
				this.timer = FsmTime.RealtimeSinceStartup - this.startTime;
			}
			else
			{
				// Summing Time.deltaTime follows the time scale, so a scale of 0 stops this timer;
				// realTime does not.
				this.timer += Time.deltaTime;
			}
			if (this.timer >= this.randTime)
			{
				base.Finish();
				if (this.finishEvent != null)
				{
					base.Fsm.Event(this.finishEvent);
				}
			}
		}

		[RequiredField]
		public FsmFloat fromTime;

		[RequiredField]
		public FsmFloat toTime;

		public FsmEvent finishEvent;

		public bool realTime;

		private float startTime;

		private float timer;

		private float randTime;
	}
}
