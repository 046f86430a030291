/*
 * PlayMaker action that takes the difference between two float variables and stores a text label
 * naming the range it falls in, then finishes at once. Each bucket's lower bound is inclusive.
 */
using UnityEngine;




namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Logic")]

    [Tooltip("Groups the time between two values into a range.")]

    public class Clasterize : FsmStateAction
    {
        public FsmFloat startTime;

        public FsmFloat endTime;

        public FsmString clasterTime;

        public override void OnEnter()
        {
            // No order is enforced, so a start later than the end gives a negative delta, which
            // lands in "x<5".
            var delta = endTime.Value - startTime.Value;                    // вычисленрние в секундах
            clasterTime.Value = claster(delta);

            Finish();
        }

        /// <summary>
        /// Examples: 4.9 gives "x&lt;5", exactly 30 gives "30&lt;x&lt;45", and 120 or more gives
        /// "x&gt;120".
        /// </summary>
        string claster(float time)
        {
            if (time < 5)
            {
                return "x<5";
            }
            else if (time < 10)
            {
                return "5<x<10";
            }
            else if (time < 20)
            {
                return "10<x<20";
            }
            else if (time < 30)
            {
                return "20<x<30";
            }
            else if (time < 45)
            {
                return "30<x<45";
            }
            else if (time < 60)
            {
                return "45<x<60";
            }
            else if (time < 80)
            {
                return "60<x<80";
            }
            else if (time < 100)
            {
                return "80<x<100";
            }
            else if (time < 120)
            {
                return "100<x<120";
            }
            else
            {
                return "x>120";
            }
        }
    }
}
