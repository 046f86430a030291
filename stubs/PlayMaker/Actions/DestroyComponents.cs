// Stand-in for the DestroyComponents action: destroys the named components on a GameObject, or on it and all its descendants.
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.GameObject)]
    public class DestroyComponents : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;

        [RequiredField, UIHint(UIHint.ScriptComponent)]
        public FsmString[] component;

        public override void OnEnter()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null) DoDestroyComponent(go);
            Finish();
        }

        public void RecursiveDoDestroyComponent(GameObject go)
        {
            DoDestroyComponent(go);
            foreach (Transform child in go.transform) RecursiveDoDestroyComponent(child.gameObject);
        }

        private void DoDestroyComponent(GameObject go)
        {
            foreach (var name in component)
            {
                var c = go.GetComponent(name.Value);
                if (c != null) Object.Destroy(c);
            }
        }
    }
}
