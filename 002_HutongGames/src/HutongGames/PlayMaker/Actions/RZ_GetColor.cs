/*
 * Copies the colour of the owner target's renderer material into an FsmColor variable. It does
 * this on entry and, when everyFrame is set, again on every update until the state exits.
 */
using HutongGames.PlayMaker;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    public class RZ_GetColor : FsmStateAction
    {
        public override void Reset()
        {
            this.gameObject = null;
            this.color = Color.black;
            this.everyFrame = false;
        }
        public override void OnEnter()
        {
            this.DoSetBackgroundColor();
            if (!this.everyFrame)
            {
                base.Finish();
            }
        }
        public override void OnUpdate()
        {
            this.DoSetBackgroundColor();
        }
        private void DoSetBackgroundColor()
        {
            GameObject ownerDefaultTarget = base.Fsm.GetOwnerDefaultTarget(this.gameObject);
            // Renderer.material returns the renderer's own material instance, creating one on
            // first access, so the colour read is that instance's.
            this.color.Value = ownerDefaultTarget.GetComponent<Renderer>().material.color;
        }
        public FsmOwnerDefault gameObject;
        [RequiredField]
        public FsmColor color;
        public bool everyFrame;
    }
}
