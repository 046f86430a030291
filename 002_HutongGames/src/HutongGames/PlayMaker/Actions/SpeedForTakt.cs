/*
 * Computes a playback speed multiplier for a named Animation clip and stores it in speedMult. The
 * multiplier is chosen so that the clip spans a whole number of takts from 1 to 9, picking the
 * count whose ratio is closest to 1.
 */
#region Using Directives

using UnityEngine;
using UnityEngine.Networking;

#endregion

namespace HutongGames.PlayMaker.Actions
{
    public class SpeedForTakt : FsmStateAction
    {
        public FsmOwnerDefault owner;

        public FsmString animName;
        public FsmFloat taktLength;
        public FsmFloat speedMult;

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(owner) as GameObject;
            float fullClipTime = go.GetComponent<Animation>().GetClip(animName.Value).length;
            float fullTaktTime = fullClipTime / taktLength.Value;

            // Example: clip 2.5 s and takt 1 s give ratios 2.5, 1.25, 0.833 and 0.625 for i = 1 to
            // 4. The pick is 0.833, so at that speed the clip lasts 3 s, exactly 3 takts.
            for (int i = 1; i < 10; i++)
			{ 
                if (Mathf.Abs(fullTaktTime-1) > Mathf.Abs(fullClipTime / taktLength.Value /i - 1))
                    fullTaktTime = fullClipTime / taktLength.Value /i;
            }
            speedMult.Value = fullTaktTime;
            Finish();
        }
    }
}
