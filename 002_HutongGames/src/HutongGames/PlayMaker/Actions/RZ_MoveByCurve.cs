/*
 * Moves the owner along a parabolic arc to TargetPosition. OnEnter puts the apex Height above the
 * higher of start and target. It then derives the rise and fall times under Gravity and a constant
 * horizontal speed, and stores the total flight time in storeTime. Each OnUpdate evaluates the
 * parabola at the elapsed time. Halfway through, it switches z to the target's z. When the time is
 * up, it snaps to the target, sends FinishEvent and finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Samdana")]
    public class RZ_MoveByCurve : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public FsmVector3 TargetPosition;
        public FsmFloat Gravity;
        public FsmFloat storeTime;
        public FsmEvent FinishEvent;
        public FsmFloat Height;

        GameObject go;
        /// <summary>
        /// Flight values set in OnEnter: start (x1, y1), target (x2, y2), apex height ym, rise h
        /// and fall dh, launch vertical speed vy1, rise time t1, fall time t2 and total time t.
        /// </summary>
        float x1; float x2; float xm; float y1; float y2; float ym; float a; float b; float c; float h; float dh; float vx; float vy1; float vy2; float t; float t1; float t2;
        float g;
        float z;
        float time;

        /// <summary>
        /// Makes the z switch happen at most once per run; OnEnter resets it.
        /// </summary>
        bool once = true;

        public override void OnEnter()
        {
            time = 0;
            once = true;
            go = Fsm.GetOwnerDefaultTarget(gameObject);

            Vector3 startPos = go.transform.position;
            Vector3 targetPos = TargetPosition.Value;

            x1 = startPos.x;
            x2 = targetPos.x;

            y1 = startPos.y;
            y2 = targetPos.y;

            z = startPos.z;

            float cameraBottomLimit = Camera.main.orthographicSize + Camera.main.transform.position.y;
            // Example: y1 = 0, y2 = 2, Height = 1 gives ym = 3, h = 3 and dh = 1. With Gravity 10,
            // vy1 ≈ 7.75, vy2 ≈ 4.47, t1 ≈ 0.775, t2 ≈ 0.447 and t ≈ 1.22. Gravity must be
            // positive for these roots and divisions to be finite.
            ym = Mathf.Max(y1, y2) + Height.Value;
            h = Mathf.Abs(ym - y1);
            dh = Mathf.Abs(ym - y2);

            g = Gravity.Value;
            vy1 = Mathf.Sqrt(h * 2 * g);
            vy2 = Mathf.Sqrt(dh * 2 * g);
            t1 = vy1 / g;
            t2 = vy2 / g;
            t = t1 + t2;
            // A constant horizontal speed covers the whole x distance in exactly the flight time
            // t.
            vx = (x2 - x1) / t;
            xm = x1 + vx * t1;

            storeTime.Value = t;
        }

        public override void OnUpdate()
        {
            time += Time.deltaTime;
            if (time > t)
            {
                // Snapping removes the overshoot of the last frame, so the object ends exactly on
                // the target.
                go.transform.position = TargetPosition.Value;
                if (FinishEvent != null)
                    Fsm.Event(FinishEvent);
                Finish();
            }
            else
            {
                // The switch happens at half the total time, not at the apex time t1.
                if (time > (t / 2) && once)
                {
                    z = TargetPosition.Value.z;
                    once = false;
                }
                float x = x1 + vx * time;
                // Rises to ym at t1 and comes back down to y2 at t.
                float y = y1 + vy1 * time - g * time * time / 2;
                go.transform.position = new Vector3(x, y, z);
            }
        }
    }
}
