/*
 * Sets the alpha of each listed object's material colour to one shared value, clamped to 0..1,
 * either once or on every frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Caltavel_UniAction")]
    public class Caltavel_SetAlphaVar : FsmStateAction
    {
		public FsmGameObject[] objs;
		public FsmFloat alpha;
        public FsmBool everyFrame;
        Color color;
        public override void OnEnter()
		{
            SetAlpha();
            if (!everyFrame.Value) Finish();
        }

        public override void OnUpdate()
        {
            SetAlpha();
        }
        public void SetAlpha()
        {
            // Clamping writes back into the FSM variable, so e.g. 1.4 is stored as 1.
            if (alpha.Value>1) alpha.Value=1;
            if (alpha.Value<0) alpha.Value=0;
            for (int i = 0; i <objs.Length; i++)
            {
                GameObject thisObj = objs[i].Value;
                // Null entries and objects without a Renderer are skipped; Renderer.material gives
                // the object its own material instance, so other users of the shared material are
                // not changed.
                if (thisObj && thisObj.GetComponent<Renderer>())
                {
                    color = thisObj.GetComponent<Renderer>().material.color;
                    color.a = alpha.Value;
                    thisObj.GetComponent<Renderer>().material.color = color;
                }
            }
        }
    }

}
