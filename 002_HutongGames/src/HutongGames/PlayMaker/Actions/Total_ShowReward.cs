/*
 * Holds three unrelated PlayMaker actions. One plays a rewarded video if it is loaded, otherwise
 * sending NoVideoEvent. One sets a flag when any bought product name contains "alllevels". One
 * copies a BoxCollider's center and size and a PolygonCollider2D's first path and offset into FSM
 * variables before destroying those colliders.
 */
using Beldero.ToolKit.AdMob;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("TeamActions")]
    public class Total_ShowReward : FsmStateAction
    {
        public FsmEvent NoVideoEvent;

        public override void OnEnter()
        {
            // Finish is called only when a video is shown. On failure, the event moves the FSM on
            // instead.
            if (AdvController.instance.RewardAdIsLoaded())
            {
                AdvController.instance.ShowRewardVideo();
                Debug.Log("ShowReward");
                Finish();
            }
            else
            {
                Debug.Log("dontShowReward");
                Fsm.Event(NoVideoEvent);
            }
        }
    }

    public class AN_CahckFullVersion : FsmStateAction
    {
        public FsmBool activeAppType;

        public override void OnEnter()
        {
            // activeAppType is only ever set to true here, so it keeps its earlier value when no
            // name matches.
            var boughtProductNames = InAppProducts.instance.GetAllBoughtProductNames(true);

            foreach (var productName in boughtProductNames)
            {
                // A substring match, so any product name containing "alllevels" counts.
                if (productName.Contains("alllevels"))
                {
                    activeAppType.Value = true;
                }
            }

            Finish();
        }
    }

    public class AN_DestroyColliders : FsmStateAction
    {
        public FsmOwnerDefault owner;
        public FsmVector3 center;
        public FsmVector3 size;
        [UIHint(UIHint.Variable)]
        public FsmArray points;
        public FsmVector2 offset;


        public override void OnEnter()
        {
            GameObject go = this.Fsm.GetOwnerDefaultTarget(this.owner);

            if (go == null)
            {
                Finish();

            }
            else
            {

                PolygonCollider2D poly = go.GetComponent<PolygonCollider2D>();
                BoxCollider box = go.GetComponent<BoxCollider>();

                // Center and size are copied before Destroy. Unity defers the actual destruction
                // until the end of the frame.
                if (box != null)
                {
                    center.Value = box.center;
                    size.Value = box.size;
                    Object.Destroy(box);

                }

                if (poly != null)
                {
                    // Only path 0 is copied, after resizing the array to its point count. Any
                    // further paths of the polygon are ignored.
                    points.Resize(poly.GetPath(0).Length);
                    for (var i = 0; i < poly.GetPath(0).Length; i++)
                    {
                        points.Values[i] = poly.GetPath(0)[i];
                    }

                    offset.Value = poly.offset;

                    Object.Destroy(poly);

                }
            }

            Finish();


        }
    }
}
