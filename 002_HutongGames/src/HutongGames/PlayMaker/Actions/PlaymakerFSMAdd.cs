/*
 * Attaches one new PlayMakerFSM per entry in Templates to the target object, or to each of its
 * direct children when onChild is set. OnEnter detaches the target from its parent and activates
 * it if it is inactive. It then adds the components through setTemplate, restores the active state
 * and parent, and finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class PlaymakerFSMAdd : FsmStateAction {
        public FsmOwnerDefault gameObject;
        [UIHint(UIHint.Variable)]
		public FsmArray Templates;
        public FsmBool activeTemplates;
        public FsmBool onChild;
        public PlaymakerFSMAdd()
        {
        }
        public override void OnEnter()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            Transform parent= go.transform.parent;
            go.transform.parent = null;
            // The original active state is captured after detaching and restored after the
            // components are added, so an inactive target ends inactive again.
            bool intialStatus = go.active;
            if (!intialStatus)
            {
                go.SetActive(true);
            }
            if (onChild.Value)
            {
                foreach (Transform child in go.transform)
                {
                    setTemplate(child.gameObject);

                }
            } else
            {
                setTemplate(go);

            }
            if (!intialStatus)
            {
                go.SetActive(false);
            }
            go.transform.parent = parent;
            Finish();
        }
        private void setTemplate(GameObject go)
        {
            
                for (int i = 0; i < Templates.Length; i++)
                {
                    PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
                    fsm.SetFsmTemplate((FsmTemplate)Templates.Get(i));
                    // The first FSM keeps its template's name and later ones become FSM1, FSM2 and
                    // so on. With activeTemplates false, each added component is disabled.
                    if (i != 0)
                    {
                        fsm.FsmName = "FSM" + i;
                    }
                    if (!activeTemplates.Value)
                    {
                        fsm.enabled = false;
                    }
                }
            
        }
    }
}
