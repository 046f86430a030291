/*
 * A PlayMaker action that stores the last child of an object in a GameObject variable and records
 * that child's index. It finishes right after entering.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Velverel/FunnyFoods2+")]
	[Tooltip("Gets the last Child of a GameObject")]
	public class GetLastChild : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject to search.")]
		public FsmOwnerDefault gameObject;

		public FsmInt lastChildIndex;

		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the child in a GameObject variable.")]
		public FsmGameObject store;

        public override void Reset()
        {
            gameObject = null;
            lastChildIndex = 0;
            store = null;
        }

		public override void OnEnter()
		{
			store.Value = DoGetLastChild(Fsm.GetOwnerDefaultTarget(gameObject));
			Finish();
		}

		GameObject DoGetLastChild(GameObject go)
		{
			// With no target or no children, the variable gets null and the index keeps its
			// previous value.
			if (go == null || go.transform.childCount == 0)
				return null;
			// Example: 4 children give index 3, and 3 % 4 is still 3, so the child at index 3 is
			// returned.
			lastChildIndex.Value = go.transform.childCount - 1;
			return go == null ? null : go.transform.GetChild(lastChildIndex.Value % go.transform.childCount).gameObject;
		}
	}
}
