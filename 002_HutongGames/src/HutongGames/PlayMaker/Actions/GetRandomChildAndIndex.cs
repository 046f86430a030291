/*
 * A PlayMaker action that picks a child of an object at random and stores both the child and its
 * index.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Velverel/FunnyFoods2+")]
	[Tooltip("Gets a Random Child of a Game Object and his index")]
	public class GetRandomChildAndIndex : FsmStateAction
	{
		
		[RequiredField]
		public FsmOwnerDefault gameObject;
		
		[UIHint(UIHint.Variable)]
		[RequiredField]
		public FsmGameObject storeResult;


		[UIHint(UIHint.Variable)]
		public FsmInt storeResultIndex;

        public override void Reset()
        {
            gameObject = null;
            storeResult = null;
        }

		public override void OnEnter()
		{
			DoGetRandomChild();
			Finish();
		}

		void DoGetRandomChild()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			// With no target or no children, both variables keep their previous values.
			if (go == null)
			{
				return;
			}
			int childCount = go.transform.childCount;
			if (childCount == 0)
			{
				return;
			}
			// Random.Range with integers excludes the upper bound, so 5 children give an index
			// from 0 to 4.
			storeResultIndex.Value = Random.Range(0, childCount);
			storeResult.Value = go.transform.GetChild(storeResultIndex.Value).gameObject;
		}
	}
}
