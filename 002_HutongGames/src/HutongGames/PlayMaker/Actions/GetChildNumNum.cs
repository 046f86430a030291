/*
 * Walks down a chain of children from the owner or a chosen object, using one index per level, and
 * stores the object it ends on. Any exception during the walk is caught and logged, the store
 * keeps its old value, and the action still finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Monster_GameObject")]
    [Tooltip("Gets the Child of a GameObject by Index.\n" +
        "E.g., O to get the first child. HINT: Use this with an integer variable to iterate through children.")]
    public class GetChildNumNum : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject to search.")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [Tooltip("The index of the child to find.")]
        public FsmInt[] childIndexes;

        [RequiredField]
        [Tooltip("Store the child in a GameObject variable.")]
        [UIHint(UIHint.Variable)]
        public FsmGameObject store;

        public override void OnEnter()
        {
            GameObject go2;
            try
            {
                // An object with no children makes the modulo below divide by zero. That exception
                // lands in the catch, which logs it.
                go2 = DoGetChildNum(Fsm.GetOwnerDefaultTarget(gameObject));
                store.Value = go2;
            }
            catch (System.Exception e)
            {
                LogError(e.Message);
            }
            Finish();
        }

        GameObject DoGetChildNum(GameObject go)
        {
            foreach (var child in childIndexes)
            {
                // Each index is taken modulo that level's child count, so with 3 children an index
                // of 4 picks child 1. An empty index array returns the start object itself.
                go = go.transform.GetChild(child.Value % go.transform.childCount).gameObject;            // a bit of safety wrap around
            } // foreach

            return go;
        } // DoGetChildNum
    } // GetChildNumNum
}
