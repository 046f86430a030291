/*
 * Locks or unlocks input by setting the global FreezeFF flag and enabling or disabling a
 * BoxCollider on the main camera, then finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FF2_Velverel")]
    public class RZ_LOCK_SCREEN : FsmStateAction
    {
        public RZ_LOCK_SCREEN.StatusEnum Status;

        public override void OnEnter()
        {
            // Exceptions are swallowed, and the action finishes either way.
            try
            {
                switch (this.Status)
                {
                    case RZ_LOCK_SCREEN.StatusEnum.Lock:
                        FsmVariables.GlobalVariables.GetFsmBool("FunnyFoods/FreezeFF").Value = true;
                        // The flag is set before the camera lookup, so if Camera.main or its
                        // BoxCollider is missing, the flag has already changed when the exception
                        // is swallowed.
                        Camera.main.GetComponent<BoxCollider>().enabled = true;
                        break;
                    case RZ_LOCK_SCREEN.StatusEnum.Unlock:
                        FsmVariables.GlobalVariables.GetFsmBool("FunnyFoods/FreezeFF").Value = false;
                        Camera.main.GetComponent<BoxCollider>().enabled = false;
                        break;
                }
            }
            catch
            {
            }
            base.Finish();
        }

        public enum StatusEnum
        {
            Lock,
            Unlock
        }
    }
}
