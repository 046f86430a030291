/*
 * On state entry, sets the "_ColorTint" property of the material held in the FSM variable to grey
 * and finishes right away.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {

    public class ChangeMainColor : FsmStateAction {

        public  FsmMaterial mat;
        
        public ChangeMainColor() {
	        
        }

        public override void OnEnter () 
        {
            mat.Value.SetColor("_ColorTint", Color.grey);    
            
            Finish();

        }
    }

}
