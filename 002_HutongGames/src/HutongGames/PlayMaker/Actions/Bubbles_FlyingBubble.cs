/*
 * Moves the owner along a straight drift with a sine/cosine wobble laid on top. Each update
 * removes last frame's wobble offset from the current position, adds the velocity step scaled by
 * frame time, then adds the new wobble, so any other movement applied to the object is kept.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Monster_Transform")]
    public class Bubbles_FlyingBubble : FsmStateAction
    {
        public FsmOwnerDefault owner;
        public FsmFloat xspd;
        public FsmFloat yspd;
        public FsmFloat xa;
        public FsmFloat ya;
        public FsmFloat xt;
        public FsmFloat yt;
        GameObject go;
        Vector3 pos;
        Vector3 dPos;
        /// <summary>
        /// Elapsed time and the last wobble offset survive re-entry into the state, because OnEnter
        /// resets neither.
        /// </summary>
        float t = 0;
        private Vector3 sinPos = Vector3.zero;

        public override void OnEnter()
        {
            go = Fsm.GetOwnerDefaultTarget(owner);
            pos = go.transform.position;
        }


        public override void OnUpdate()
        {
            pos = go.transform.position;
            t += Time.deltaTime;
            pos -= sinPos;
            dPos = new Vector3(xspd.Value * Time.deltaTime, yspd.Value * Time.deltaTime, 0);
            // xt and yt divide time, so the wobble period is 2π times them in seconds, e.g. xt 0.5
            // gives about 3.14 s.
            sinPos = new Vector3(Mathf.Sin(t / xt.Value) * xa.Value, Mathf.Cos(t / yt.Value) * ya.Value, 0);
            pos += dPos + sinPos;
            go.transform.position = pos;
        }
    }
}
