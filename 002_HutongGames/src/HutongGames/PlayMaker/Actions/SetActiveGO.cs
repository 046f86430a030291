/*
 * Activates or deactivates the resolved game object according to IsActive. It skips the change
 * when no object resolves, ignores any exception, and finishes in every case.
 */
#region Using Directives

using UnityEngine;
using UnityEngine.Networking;

#endregion

namespace HutongGames.PlayMaker.Actions
{
    public class SetActiveGO : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;

        public FsmBool IsActive; //what to set

        private GameObject go;

        public override void OnEnter()
        {
            try
            {
                go = Fsm.GetOwnerDefaultTarget(gameObject);

                // Unity's bool test on an object is false for null and for destroyed objects
                // alike.
                if (go) go.SetActive(IsActive.Value);
            }
            catch { }

            Finish();
        }
    }
}
