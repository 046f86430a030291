/*
 * On state entry, grows the scale written to ResScale by scaleSpeed on X and Y while both current
 * values are below their limits; otherwise it sets both to the limits. Z is fixed at 0.005.
 */
using UnityEngine;



namespace HutongGames.PlayMaker.Actions {
    
    
    public class ScaleOnMouseDrag : FsmStateAction {

        public FsmFloat     scaleX;
        public FsmFloat     scaleY;
        public FsmFloat     scaleXForMult;
        public FsmFloat     scaleYForMult;
        public FsmFloat     scaleSpeed;
        public FsmVector3   ResScale;
        
        public ScaleOnMouseDrag() {
            
        }

        public override void OnEnter () 
        {
            if (scaleX.Value < scaleXForMult.Value && scaleY.Value < scaleYForMult.Value)
            {
                // Example: a scale of 0.8 by 0.6 with limits 1 by 1 and speed 0.1 gives 0.9 by
                // 0.7.
                ResScale.Value = new Vector3(scaleX.Value + scaleSpeed.Value, scaleY.Value + scaleSpeed.Value, 0.005f);
            }
            else
            {
                ResScale.Value = new Vector3(scaleXForMult.Value, scaleYForMult.Value, 0.005f);
            }
        }

    }
}
