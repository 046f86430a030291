/*
 * Sorts a clicked object by the number at the start of its name. If it equals CorrectNum, the name
 * gets an R prefix and the object moves under the correct parent; otherwise it gets an N prefix
 * and the other parent.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Script that assign right/unright bool to obj")]
	[ActionCategory("Monster_Logic")]
	public class AddBoolToRightObj : FsmStateAction
	{
		public override void OnEnter()
		{
			GameObject ownerDefaultTarget = base.Fsm.GetOwnerDefaultTarget(this.gameObject);
			// The name needs at least two characters and a leading digit. '7b' gives 7, and any
			// name whose second character is '0' gives 10, so '10b' gives 10.
			int number = int.Parse(string.Empty + ownerDefaultTarget.name[0]);
			if (ownerDefaultTarget.name[1] == '0')
			{
				number = 10;
			}
			if (number == this.CorrectNum.Value)
			{
				// After the prefix the name starts with a letter, so running this again on the
				// same object would throw at the parse.
				ownerDefaultTarget.name = "R" + ownerDefaultTarget.name;
				ownerDefaultTarget.transform.parent = this.CorrectGObjParent.Value.transform;
			}
			else
			{
				ownerDefaultTarget.name = "N" + ownerDefaultTarget.name;
				ownerDefaultTarget.transform.parent = this.InCorrectGObjParent.Value.transform;
			}
			base.Finish();
		}

		[RequiredField]
		[Tooltip("The GameObject Clicked")]
		public FsmOwnerDefault gameObject;

		[Tooltip("The Correct Number")]
		[RequiredField]
		public FsmInt CorrectNum;

		[RequiredField]
		[Tooltip("The Correct GObj Parent")]
		public FsmGameObject CorrectGObjParent;

		[RequiredField]
		[Tooltip("The InCorrect GObj Parent")]
		public FsmGameObject InCorrectGObjParent;
	}
}
