/*
 * Watches the 2D distance between two objects every update and sends Exit while it is at or
 * beyond, or at or within, targetDistance. The choice depends on GreaterLess. Targets are resolved
 * once in OnEnter, and the action keeps running until the state changes.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    public class RZ_GetDistance : FsmStateAction
    {
        public override void OnEnter()
        {
            // When GOfrom or GOto is null, the object found on an earlier entry is kept.
            if (this.GOfrom != null)
            {
                this.from = base.Fsm.GetOwnerDefaultTarget(this.GOfrom);
            }
            if (this.GOto != null)
            {
                this.to = base.Fsm.GetOwnerDefaultTarget(this.GOto);
            }
        }
        public override void OnUpdate()
        {
            try
            {
                // Unity's bool conversion is false for null or destroyed objects, so nothing is
                // checked until both targets exist.
                if (this.from && this.to)
                {
                    this.fromPos = this.from.transform.position;
                    this.toPos = this.to.transform.position;
                    // The Vector3 positions were stored in Vector2 fields, which drops z. For
                    // example, (0, 0, 5) and (3, 4, -2) give a distance of 5.
                    this.distance = Vector2.Distance(this.fromPos, this.toPos);
                    // Both comparisons include equality. The event is sent on every update for as
                    // long as the condition holds.
                    switch (this.GreaterLess)
                    {
                        case Distance.Greater:
                            if (this.distance >= this.targetDistance.Value)
                            {
                                base.Fsm.Event(this.Exit);
                            }
                            break;
                        case Distance.Less:
                            if (this.distance <= this.targetDistance.Value)
                            {
                                base.Fsm.Event(this.Exit);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the next update tries again.
                Debug.LogError(ex.ToString());
            }
        }
        public FsmOwnerDefault GOfrom;
        public FsmOwnerDefault GOto;
        public FsmFloat targetDistance;
        public FsmEvent Exit;
        public Distance GreaterLess;
        private GameObject from;
        private GameObject to;
        private Vector2 fromPos;
        private Vector2 toPos;
        private float distance;
    }
}
