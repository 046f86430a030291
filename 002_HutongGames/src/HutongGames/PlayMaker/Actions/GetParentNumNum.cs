/*
 * A PlayMaker action that walks up the hierarchy a given number of levels from an object and
 * stores the ancestor it finds there.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Velverel/FunnyFoods2+")]
	public class GetParentNumNum : FsmStateAction
	{
		[TooltipAttribute("The GameObject to search.")]
		[RequiredFieldAttribute()]
		public FsmOwnerDefault gameObject;

		[TooltipAttribute("The index of the parent to find.")]
		[RequiredFieldAttribute()]
		public FsmInt parentLevel;
		

		[TooltipAttribute("Store the parent in a GameObject variable.")]
		[UIHint(UIHint.Variable)]
		[RequiredFieldAttribute()]
		public FsmGameObject storeResult;

		
		public override void OnEnter()
		{
            try
            {
                // Any exception while walking is swallowed, so the state always finishes. The
                // variable then keeps the value from the last step that succeeded.
                storeResult.Value = DoGetParentNum(Fsm.GetOwnerDefaultTarget(gameObject));
            }catch
            {
                
            }
			Finish();
		}



        GameObject DoGetParentNum(GameObject go)
		{

            if (go != null)
			{
				storeResult.Value = go.transform.parent == null ? null : go.transform.parent.gameObject;
			}
			else
			{
				storeResult.Value = null;
			}

			// Level 1 stops at the direct parent, and level 3 steps up twice more to reach the
			// great-grandparent. Levels of 0 or below also give the direct parent.
			for (int i = 0; i < parentLevel.Value-1; i++)
			{
				storeResult.Value = storeResult.Value.transform.parent == null ? null : storeResult.Value.transform.parent.gameObject;
			}
			return storeResult.Value;
		}
		
	}
}
