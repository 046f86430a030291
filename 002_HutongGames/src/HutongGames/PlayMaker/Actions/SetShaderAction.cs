/*
 * Gives the owner's renderer material the shader found by shaderName. Unless notChangeRGBA is set,
 * "RGBA" in the name is first rewritten as "RGB+A".
 */
using System;
using System.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class SetShaderAction : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public FsmString shaderName;
        public FsmBool notChangeRGBA;
        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (!notChangeRGBA.Value)
            {
                if (shaderName.Value.Contains("RGBA"))
                {
                    // Writes back into the FSM variable, so later reads see the rewritten name.
                    // For example, "X/RGBA" becomes "X/RGB+A".
                    shaderName.Value = shaderName.Value.Replace("RGBA", "RGB+A");
                }
            }
            // Renderer.material gives this renderer its own material instance, so other renderers
            // sharing the material are unaffected.
            go.GetComponent<Renderer>().material.shader = Shader.Find(shaderName.Value);
            Finish();
        }
    }
}
