/*
 * On state entry, copies the outline colour and size from FSM variables into the material's
 * "_OutlineColor" and "_OutlineSize" properties, then finishes immediately.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    
    public class ChangeShader : FsmStateAction {

        public  FsmMaterial mat;
        public  FsmColor    OutlineColor;
        public  FsmFloat    OutlineSize;
        
        
        public ChangeShader() {
	        
        }

        public override void OnEnter () 
        {
            
            mat.Value.SetColor("_OutlineColor", OutlineColor.Value);
            mat.Value.SetFloat("_OutlineSize", OutlineSize.Value);
            
            Finish();
            
        }
    }
}
