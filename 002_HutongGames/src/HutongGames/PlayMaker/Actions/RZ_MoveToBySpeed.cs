/*
 * Moves a transform in a straight line toward destinationPosition at speed units per second, along
 * a direction fixed in OnEnter. On the frame where the next step would reach or pass the
 * destination, it places the transform there. It then sends finishEvent to eventTarget if one is
 * set, and finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FF2_Sam")]
    public class RZ_MoveToBySpeed : FsmStateAction
    {
        // move
        public FsmOwnerDefault obj;

        public FsmVector3 destinationPosition;

        public FsmFloat speed;

        Vector3 direction;
        Vector3 lastDirection;
        Vector3 newDirection;

        Component thisComponent;
        Transform tr;

        public FsmEventTarget eventTarget;
        public FsmEvent finishEvent;

        public override void OnEnter()
        {
            tr = Fsm.GetOwnerDefaultTarget(obj).transform;

            // Divides by the distance to get a unit vector. If start and destination are equal,
            // this has no finite value, but with a non-negative speed the first OnUpdate takes the
            // snap branch and never uses it.
            direction = (destinationPosition.Value - tr.position) / (destinationPosition.Value - tr.position).magnitude;
        }

        public override void OnUpdate()
        {
            // Example: speed 5 and deltaTime 0.02 give a 0.1 step, so it keeps stepping while more
            // than 0.1 remains and snaps after that.
            if (Time.deltaTime * speed.Value < Vector3.Distance(destinationPosition.Value, tr.position))
            {
                tr.position = tr.position + direction * speed.Value * Time.deltaTime;
            }
            else
            {
                tr.position = destinationPosition.Value;

                if (finishEvent != null)
                {
                    Fsm.Event(eventTarget, finishEvent);
                }
                Finish();
            }
        }
    }
}
