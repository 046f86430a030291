/*
 * After the state is entered, this polls AdvController once per second until a rewarded ad reports
 * loaded. It then sends loadedEvent, or finishes when no event is set. OnExit stops the coroutine,
 * so polling ends whenever the state is left early.
 */
using UnityEngine;
using System.Collections;

namespace HutongGames.PlayMaker.Actions
{
    public class CheckIfRewardEnable : FsmStateAction
    {
        public FsmEvent loadedEvent;
        private bool loaded;

        private Coroutine LoadCoroutine;
        public override void OnEnter()
        {
            LoadCoroutine = StartCoroutine(LoadChecker());
        }

        IEnumerator LoadChecker()
        {
            Debug.Log("enterCouroutine");
            loaded = false;

            while (loaded == false)
            {
                loaded = Beldero.ToolKit.AdMob.AdvController.instance.RewardAdIsLoaded();
                Debug.Log("LOadChecker");
                // The wait comes after each check, so even a successful first check delays the
                // event by one second.
                yield return new WaitForSeconds(1f);
            }

            if (loadedEvent != null)
            {
                Fsm.Event(loadedEvent);
            }
            else
            {
                Finish();
            }
        }

        public override void OnExit()
        {
            StopCoroutine(LoadCoroutine);
        }
    }
}
