/*
 * Starts Unity's unloading of assets that are no longer referenced and finishes at once, without
 * waiting for the returned operation to complete.
 */
#region Using Directives

using UnityEngine;
using UnityEngine.Networking;

#endregion

namespace HutongGames.PlayMaker.Actions
{
    public class UnloadUnusedAssets : FsmStateAction
    {
        public override void OnEnter()
        {
            Resources.UnloadUnusedAssets();

            Finish();
        }
    }
}
