#region Using Directives

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

#endregion

namespace HutongGames.PlayMaker.Actions
{
    public class TaktChecker : FsmStateAction
    {
        public FsmFloat taktLength;
        public FsmFloat startTime;

        public override void OnEnter()
        {
            if (startTime.Value == 0)
            {
                Finish();
                return;
            }
            StartCoroutine(TaktCheck());
        }
        IEnumerator TaktCheck()
        {
            // Half-beat grid; the wait equals the time elapsed into the current half beat.
            float deltaTime = (Time.timeSinceLevelLoad - startTime.Value) % (taktLength.Value/2);
            yield return new WaitForSeconds(deltaTime);

            Finish();
        }
    }
}
