/*
 * Loads a GameObject asset by name from a Prefabs folder under Resources and stores it without
 * instantiating it; a missing or non-GameObject asset stores null.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class CreateObjectFromPrefab : FsmStateAction
    {
        public FsmString prefabName;
        public FsmGameObject storeGameObject;
        public override void OnEnter()
        {
            storeGameObject.Value = Resources.Load("Prefabs/" + prefabName.Value) as GameObject;
            Finish();
        }
    }
}
