/*
 * Instantiates the BUY_FORM prefab from Resources, optionally parents, names and places it, and
 * stores the new object in a game object variable.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RM_LoadBuyFormFromPrefab : FsmStateAction
    {
        public FsmOwnerDefault parentObj;

        public FsmString newName;

        public FsmVector3 newPos;

        public Space space;

        public FsmGameObject storeBuyForm;

        private GameObject _parentObj;

        public override void OnEnter()
        {
            _parentObj = base.Fsm.GetOwnerDefaultTarget(parentObj);

            GameObject go_bf = Resources.Load("Prefabs/BUY_FORM") as GameObject;
            storeBuyForm.Value = GameObject.Instantiate(go_bf);
            if (_parentObj != null)
            {
                // Assigning parent keeps the object's world position, so the newPos step below
                // decides the final placement.
                storeBuyForm.Value.transform.parent = _parentObj.transform;
            }

            // An unset or empty newName falls back to "BUY_FORM", which also replaces the
            // "(Clone)" suffix that Instantiate adds.
            if (!newName.IsNone && newName.Value.Length > 0)
            {
                storeBuyForm.Value.name = newName.Value;
            }
            else
            {
                storeBuyForm.Value.name = "BUY_FORM";
            }

            if (!newPos.IsNone)
            {
                // Space.Self treats newPos as local to the parent, and any other value treats it
                // as world coordinates. When newPos is unset, the prefab's own position stays.
                if (space == Space.Self)
                {
                    storeBuyForm.Value.transform.localPosition = newPos.Value;
                }
                else
                {
                    storeBuyForm.Value.transform.position = newPos.Value;
                }
            }
        }
    }
}
