/*
 * Sends one event to every target in eventTarget. When the delay is under 0.001 s it sends
 * immediately and finishes at once; otherwise it schedules each send with the delay and finishes
 * in OnUpdate once the tracked delayed event has been sent.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Velverel/FunnyFoods2+")]
	[Tooltip("Sends an Event after an optional delay to many GOs. NOTE: To send events between FSMs they must be marked as Global in the Events Browser.")]
	public class SendEventToManyGOs : FsmStateAction
	{
		[Tooltip("Where to send the event.")]
		public FsmEventTarget[] eventTarget;

		
		[RequiredField]
		[Tooltip("The event to send. NOTE: Events must be marked Global to send between FSMs.")]
		public FsmEvent sendEvent;

		[HasFloatSlider(0, 10)]
		[Tooltip("Optional delay in seconds.")]
		public FsmFloat delay;

		[Tooltip("Repeat every frame. Rarely needed.")]
		public bool everyFrame;

		/// <summary>
		/// Holds only the event scheduled last; every target shares the same delay, so OnUpdate
		/// waits on that one.
		/// </summary>
		DelayedEvent delayedEvent;


		public override void Reset()
		{
			eventTarget = null;
			sendEvent = null;
			delay = null;
			everyFrame = false;
		}

		public override void OnEnter()
		{
			if (delay.Value < 0.001f)
			{
				foreach (var ev in eventTarget)
				{
					Fsm.Event(ev, sendEvent);   
				}
				
				Finish();
			}
			else
			{
				foreach (var ev in eventTarget)
				{
					delayedEvent = Fsm.DelayedEvent(ev, sendEvent, delay.Value);
				}
			}
		}

		public override void OnUpdate()
		{
			// With everyFrame set, this check is skipped and the action never finishes by itself.
			if (!everyFrame && DelayedEvent.WasSent(delayedEvent))
			{
				Finish();
			}
		}
	}
}
