/*
 * Holds two actions. SetVector2 stores a Vector2 built from two floats. StartPosForPryatki picks a
 * random point just outside the left, bottom or right edge of an x by y rectangle centred on the
 * origin, pushed out by lx or ly. Each edge is chosen in proportion to its length. The result goes
 * to StoreVector with the given z, and the flags Bottom and Right report which edge was picked.
 */
#region Using Directives

using System;
using UnityEngine;
using UnityEngine.Networking;

#endregion

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Monster_Vector2")]
    [Tooltip("Verification is anim plaing")]
    public class SetVector2 : FsmStateAction
    {
        public FsmVector2 Vector;
        public FsmFloat x;
        public FsmFloat y;

        public override void OnEnter()
        {
            try
            {
                Vector.Value = new Vector2(x.Value, y.Value);
            }
            catch { }

            Finish();
        }
    }

    [ActionCategory("Monster_Vector3")]
    [Tooltip("change to corr")]
    public class StartPosForPryatki : FsmStateAction
    {
        [RequiredField]
        public FsmFloat x;
        [RequiredField]
        public FsmFloat y;
        [RequiredField]
        public FsmFloat lx;
        [RequiredField]
        public FsmFloat ly;
        [RequiredField]
        public FsmFloat z;

        [RequiredField]
        public FsmVector3 StoreVector;

        public FsmBool Bottom;
        public FsmBool Right;

        public override void OnEnter()
        {
            float ps = (x.Value + y.Value * 2);
            // ps is the left, bottom and right edge lengths added together. part is the share of
            // one side edge. Example: x = 4, y = 2 gives ps = 8 and part = 0.25, so values below
            // 0.25 go left, from 0.25 to 0.75 go bottom, and the rest go right.
            float part = y.Value / ps;
            float random = UnityEngine.Random.value;

            float vx = 0;
            float vy = 0;
            string log = "random =  " + random + " vector =  ";

            if (random < part) //left
            {
                vx = -x.Value / 2 - lx.Value;
                // Maps random in [0, part) to a height along the left edge. With x = 4, y = 2 and
                // random 0.1: vy = (-0.8 + 1) * 0.5 - 0.2 = -0.1.
                vy = (-random / (part) * y.Value + y.Value * 0.5f) * 0.5f - 0.1f * y.Value;
                Bottom.Value = false;
                Right.Value = false;
            }
            else if (random < 1 - part) //bottom
            {
                vy = -y.Value / 2 - ly.Value;
                // Rescales the bottom band to 0–1 across the width. With random 0.6 and part 0.25,
                // partOfy = 0.7, vx = (-2 + 2.8) * 0.8 = 0.64, and Right becomes true.
                float partOfy = (random - part) / (1 - part * 2);
                vx = (-x.Value / 2 + partOfy * x.Value) * 0.8f;
                Bottom.Value = true;
                if (partOfy > 0.5f)
                {
                    Right.Value = true;
                }
                else
                {
                    Right.Value = false;
                }
            }
            else //right 
            {
                vx = x.Value / 2 + lx.Value;
                // Mirrors random into [0, part) so the right edge uses the left-edge formula, but
                // with a 0.6 scale instead of 0.5.
                random = 1 - random;
                vy = (-random / (part) * y.Value + y.Value * 0.5f) * 0.6f - 0.1f * y.Value;
                Bottom.Value = false;
                Right.Value = true;
            }

            StoreVector.Value = new Vector3(vx, vy, z.Value);

            log += "" + StoreVector.Value;
            Finish();
        }
    }
}
