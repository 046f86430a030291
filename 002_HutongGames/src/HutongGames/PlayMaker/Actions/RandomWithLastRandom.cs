/*
 * Picks a random child of the owner, stores it in storeResult and records its index in one of four
 * rotating slots. g selects the phase: 5 picks freely into slot 1, then phases 2, 3, 4 and 1 fill
 * slots 2, 3, 4 and 1 in turn, each advancing g to the next. Each pick avoids the slot filled just
 * before it. When two particular other slots hold the same index, the pick avoids all three other
 * slots. The action always finishes on entry.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets a Random Child of a Game Object/ Puts anouther obj if takes is too match")]
	public class RandomWithLastRandom : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;

		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmGameObject storeResult;

		[UIHint(UIHint.Variable)] public FsmInt storeResultIndex1;
		[UIHint(UIHint.Variable)] public FsmInt storeResultIndex2;
		[UIHint(UIHint.Variable)] public FsmInt storeResultIndex3;
		[UIHint(UIHint.Variable)] public FsmInt storeResultIndex4;

		/// <summary>
		/// Phase selector kept in an FSM variable so it persists between entries; values other than
		/// 1 to 5 leave every output untouched.
		/// </summary>
		[UIHint(UIHint.Variable)] public FsmInt g;
		

		public override void Reset()
		{
			gameObject = null;
			storeResult = null;
		}

		public override void OnEnter()
		{
				NewRandom();
				
				Finish();
		}

		void NewRandom()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);

			// A missing owner or an owner with no children returns without touching any output,
			// and OnEnter still finishes.
			if (go == null)
			{
				return;
			}
			
			var childCount = go.transform.childCount;

			if (childCount == 0)
			{
				return;
			}
			
			// Phase 2 fills slot 2. The two blocks below are exclusive because neither changes
			// slot 1 or slot 3, and only one phase runs per call because the else-if branch is
			// chosen before g changes.
			if (g.Value == 2)
			{

				// Slots 1 and 3 differ, so the new pick only has to differ from slot 1, the
				// previous pick.
				if (storeResultIndex1.Value != storeResultIndex3.Value)
				{
					do {
						// With a single child only index 0 exists, so it is accepted even if it
						// repeats; likewise a three-way loop accepts a repeat when no index is free
						// of the other three slots.
						storeResultIndex2.Value = UnityEngine.Random.Range(0, childCount);

						if (storeResultIndex2.Value != storeResultIndex1.Value || childCount == 1)
						{
							break;
						}
                            
					} 
					
					while (storeResultIndex2.Value == storeResultIndex1.Value);

					storeResult.Value = storeResult.Value = go.transform.GetChild(storeResultIndex2.Value).gameObject;
					g.Value = 3;
				}
				

				// Slots 1 and 3 match, so the pick must avoid slots 1, 3 and 4. With 5 children
				// and those slots holding 2, 2 and 0, it is drawn from 1, 3 or 4.
				if (storeResultIndex1.Value == storeResultIndex3.Value)
				{
					do {
						storeResultIndex2.Value = UnityEngine.Random.Range(0, childCount);

						if ((storeResultIndex2.Value != storeResultIndex1.Value &&
						    storeResultIndex2.Value != storeResultIndex4.Value  &&
						    storeResultIndex2.Value != storeResultIndex3.Value) ||
						    !HasFreeIndex(childCount, storeResultIndex1.Value, storeResultIndex3.Value, storeResultIndex4.Value))
						{
							break;
						}
                            
					} 
					
					// The break above also accepts a repeat when HasFreeIndex finds no index
					// outside the three slots, so the loop stops drawing when every index is
					// taken.
					while (
						storeResultIndex2.Value == storeResultIndex1.Value
						|| storeResultIndex2.Value == storeResultIndex4.Value 
						|| storeResultIndex2.Value == storeResultIndex3.Value);

					storeResult.Value = storeResult.Value = go.transform.GetChild(storeResultIndex2.Value).gameObject;
					g.Value = 3;
				}
			}
			else if (g.Value == 3)
			{
				// Phase 3 fills slot 3, keyed on slots 4 and 2: it avoids only slot 2 when they
				// differ, and slots 1, 2 and 4 when they match.
				if (storeResultIndex4.Value != storeResultIndex2.Value)
				{
					do {
						storeResultIndex3.Value = UnityEngine.Random.Range(0, childCount);

						if (storeResultIndex3.Value != storeResultIndex2.Value || childCount == 1)
						{
							break;
						}
                            
					} 
					
					while (storeResultIndex3.Value == storeResultIndex2.Value);

					storeResult.Value = storeResult.Value = go.transform.GetChild(storeResultIndex3.Value).gameObject;
					g.Value = 4;
				}
				

				if (storeResultIndex4.Value == storeResultIndex2.Value)
				{
					do {
						storeResultIndex3.Value = UnityEngine.Random.Range(0, childCount);

						if ((storeResultIndex3.Value != storeResultIndex1.Value  &&
						    storeResultIndex3.Value != storeResultIndex2.Value &&
						    storeResultIndex3.Value != storeResultIndex4.Value) ||
						    !HasFreeIndex(childCount, storeResultIndex1.Value, storeResultIndex2.Value, storeResultIndex4.Value))
						{
							break;
						}
                            
					} 
					
					while (
						storeResultIndex3.Value == storeResultIndex1.Value
						|| storeResultIndex3.Value == storeResultIndex2.Value
						|| storeResultIndex3.Value == storeResultIndex4.Value);

					storeResult.Value = storeResult.Value = go.transform.GetChild(storeResultIndex3.Value).gameObject;
					g.Value = 4;
				}
			}
			else if (g.Value == 4)
			{
				// Phase 4 fills slot 4, keyed on slots 1 and 3; filling slot 4 cannot change that
				// comparison, so only one block runs.
				if (storeResultIndex1.Value != storeResultIndex3.Value)
				{
					do {
						storeResultIndex4.Value = UnityEngine.Random.Range(0, childCount);

						if (storeResultIndex4.Value != storeResultIndex3.Value || childCount == 1)
						{
							break;
						}
                            
					} 
					
					while (storeResultIndex4.Value == storeResultIndex3.Value);

					storeResult.Value = storeResult.Value = go.transform.GetChild(storeResultIndex4.Value).gameObject;
					g.Value = 1;
				}
				

				if (storeResultIndex1.Value == storeResultIndex3.Value)
				{
					do {
						storeResultIndex4.Value = UnityEngine.Random.Range(0, childCount);

						if ((storeResultIndex4.Value != storeResultIndex1.Value &&
						    storeResultIndex4.Value != storeResultIndex2.Value &&
						    storeResultIndex4.Value != storeResultIndex3.Value) ||
						    !HasFreeIndex(childCount, storeResultIndex1.Value, storeResultIndex2.Value, storeResultIndex3.Value))
						{
							break;
						}
                            
					} 
					
					while (
						storeResultIndex4.Value == storeResultIndex1.Value
						|| storeResultIndex4.Value == storeResultIndex2.Value
						|| storeResultIndex4.Value == storeResultIndex3.Value);

					storeResult.Value = storeResult.Value = go.transform.GetChild(storeResultIndex4.Value).gameObject;
					g.Value = 1;
				}
			}
			else if (g.Value == 1)
			{
				// Phase 1 fills slot 1, keyed on slots 4 and 2, then hands over to phase 2 again.
				if (storeResultIndex4.Value != storeResultIndex2.Value)
				{
					do {
						storeResultIndex1.Value = UnityEngine.Random.Range(0, childCount);

						if (storeResultIndex1.Value != storeResultIndex4.Value || childCount == 1)
						{
							break;
						}
                            
					} 
					
					while (storeResultIndex1.Value == storeResultIndex4.Value);

					storeResult.Value = storeResult.Value = go.transform.GetChild(storeResultIndex1.Value).gameObject;
					g.Value = 2;
				}
				

				if (storeResultIndex4.Value == storeResultIndex2.Value)
				{
					do {
						storeResultIndex1.Value = UnityEngine.Random.Range(0, childCount);

						if ((storeResultIndex1.Value != storeResultIndex2.Value  &&
						    storeResultIndex1.Value != storeResultIndex3.Value &&
						    storeResultIndex1.Value != storeResultIndex4.Value) ||
						    !HasFreeIndex(childCount, storeResultIndex2.Value, storeResultIndex3.Value, storeResultIndex4.Value))
						{
							break;
						}
                            
					} 
					
					while (
						storeResultIndex1.Value == storeResultIndex2.Value
						|| storeResultIndex1.Value == storeResultIndex3.Value
						|| storeResultIndex1.Value == storeResultIndex4.Value);

					storeResult.Value = storeResult.Value = go.transform.GetChild(storeResultIndex1.Value).gameObject;
					g.Value = 2;
				}
			}
			else if (g.Value == 5)
			{
				// Phase 5 starts a cycle, where any child may be chosen with no slot to avoid.
				storeResultIndex1.Value = UnityEngine.Random.Range(0, childCount);
				storeResult.Value = storeResult.Value = go.transform.GetChild(storeResultIndex1.Value).gameObject;
				g.Value = 2;
			}
		}

		/// <summary>
		/// Reports whether some index from 0 to count - 1 differs from a, b and c. With count 3 and
		/// slots 0, 1 and 2 it returns false; with count 4 or more it is always true.
		/// </summary>
		private static bool HasFreeIndex(int count, int a, int b, int c)
		{
			for (var i = 0; i < count; i++)
			{
				if (i != a && i != b && i != c)
				{
					return true;
				}
			}
			return false;
		}

	}
}
