/*
 * Copies one string into an FSM string variable, once or every frame.
 */
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    public class RM_SetStringValue : FsmStateAction
    {
		[UIHint(UIHint.Variable)]
		[RequiredField]
		public FsmString stringVariable;
		public FsmString stringValue;
		public bool everyFrame;
			
		public RM_SetStringValue ()
		{
		}
	
		public override void Reset ()
		{
			stringVariable = null;
			stringValue = null;
			everyFrame = false;
		}
		
		public override void OnEnter ()
		{
			DoSetStringValue ();
			if (!everyFrame) {
				Finish ();
			}
		}
		public override void OnUpdate ()
		{
			DoSetStringValue ();
		}
		
		void DoSetStringValue ()
		{
			// A missing target variable makes this a no-op.
			if (stringVariable == null) {
				return;
			}
			// A null, None or empty source clears the target to an empty string rather than
			// leaving its old value.
			if ((stringValue == null) || (stringValue.IsNone) || string.IsNullOrEmpty(stringValue.Value)) {
				stringVariable.Value = string.Empty;
				return;
			}
			stringVariable.Value = stringValue.Value;
		}   
	}
}
