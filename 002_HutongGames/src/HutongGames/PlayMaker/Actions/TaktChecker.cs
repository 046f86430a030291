/*
 * Waits until the next half-takt boundary, counted from startTime on level time, then finishes. A
 * startTime of exactly zero finishes at once without waiting.
 */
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
            // Finish is called from the coroutine, so the state stays in this action until the
            // wait ends.
            StartCoroutine(TaktCheck());
        }
        IEnumerator TaktCheck()
        {
            // Half-beat grid; the wait is the time left to the next half beat.
            float deltaTime = taktLength.Value/2 - (Time.timeSinceLevelLoad - startTime.Value) % (taktLength.Value/2);
            // Example: takt 1, startTime 2 and a current time of 3.3 give an elapsed 1.3, which is
            // 0.3 past a half beat, so the wait is 0.2 s. Right on a boundary, the wait is a full
            // half beat.
            yield return new WaitForSeconds(deltaTime);

            Finish();
        }
    }
}
