/*
 * A PlayMaker action that acts as a loop counter. Each time the state is entered, it either
 * increments Index and sends loop or, once Index reaches To minus one, optionally resets Index to
 * 0 and sends exit.
 */
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FF2_Velverel")]
    public class RZ_FOR : FsmStateAction
    {
        public FsmInt From;

        public FsmInt To;
 
        public FsmInt Index;

        public FsmBool ResetIndexOnExit;

        public FsmEvent loop;

        public FsmEvent exit;

        public override void OnEnter()
        {
            DoIntCompare();
        }

        void DoIntCompare()
        {
            // Example: with To at 3 and Index starting at 0, loop is sent twice (Index becomes 1,
            // then 2) and exit is sent on the third entry.
            if (Index.Value >= To.Value-1)
            {
                if (ResetIndexOnExit.Value)
                {
                    Index.Value = 0;
                }

                if (exit == null)
                {
                    Finish();
                }

                Fsm.Event(exit);
            }
            else
            {
                Index.Value += 1;
                

                if (loop == null)
                {
                    Finish();
                }

                Fsm.Event(loop);

            } 
        }

        /// <summary>
        /// Reports an editor error when neither loop nor exit is set.
        /// </summary>
        public override string ErrorCheck()
        {
            if (FsmEvent.IsNullOrEmpty(loop) && FsmEvent.IsNullOrEmpty(exit))
            {
                return "Action sends no events!";
            }
            return "";
        }
    }
}
