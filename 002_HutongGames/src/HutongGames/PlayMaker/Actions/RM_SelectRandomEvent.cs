/*
 * Sends one event picked at random from a list, weighted by a parallel array of weights, once or
 * every frame.
 */
namespace HutongGames.PlayMaker.Actions
{
    public class RM_SelectRandomEvent : FsmStateAction
    {
        [CompoundArray("Events", "Event", "Weight")]
        public FsmEvent[] events;

        [HasFloatSlider(0f, 1f)]
        public FsmFloat[] weights;

        public FsmBool everyFrame;

        public override void Reset()
        {
            // Reset gives two empty event slots with equal weights of 1.
            events = new FsmEvent[2];
            weights = new FsmFloat[]
            {
            1f,
            1f
            };
        }

        public override void OnEnter()
        {
            DoSelectRandomEvent();
            if (!everyFrame.Value)
            {
                base.Finish();
            }
        }

        public override void OnUpdate()
        {
            DoSelectRandomEvent();
        }

        private void DoSelectRandomEvent()
        {
            if (events == null)
            {
                return;
            }
            if (events.Length == 0)
            {
                return;
            }
            // The index is drawn from the weights, not the events, so both arrays must stay the
            // same length. With weights 1 and 3, the second event is picked about three times in
            // four. An index of -1 sends nothing.
            int randomWeightedIndex = ActionHelpers.GetRandomWeightedIndex(weights);
            if (randomWeightedIndex != -1)
            {
                base.Fsm.Event(events[randomWeightedIndex]);
            }
        }
    }
}
