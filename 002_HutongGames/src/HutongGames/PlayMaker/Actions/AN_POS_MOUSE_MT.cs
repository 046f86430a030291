/*
 * Reads the mouse position from InputMT when the state is entered and again every frame. It writes
 * X and Y into two float variables and can divide them by the screen size.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Input)]
	[Tooltip("Gets the Y Position of the mouse and stores it in a Float Variable.")]
	public class AN_POS_MOUSE_MT : FsmStateAction
	{
		public override void Reset()
		{
			this.storeResultX = null;
			this.storeResultY = null;
			this.normalize = true;
		}

		public override void OnEnter()
		{
			this.DoGetMouse();
		}

		public override void OnUpdate()
		{
			this.DoGetMouse();
		}

		private void DoGetMouse()
		{
			// Both outputs must be assigned; if either is null, neither value is written.
			if (this.storeResultX != null && this.storeResultY != null)
			{
				float mouseY = InputMT.mousePosition.y;
				float mouseX = InputMT.mousePosition.x;
				// Normalizing turns pixels into screen fractions: x of 960 on a 1920-wide screen
				// gives 0.5.
				if (this.normalize)
				{
					mouseY /= (float)Screen.height;
					mouseX /= (float)Screen.width;
				}
				this.storeResultY.Value = mouseY;
				this.storeResultX.Value = mouseX;
			}
		}

		[UIHint(UIHint.Variable)]
		[RequiredField]
		public FsmFloat storeResultX;

		public FsmFloat storeResultY;

		public bool normalize;
	}
}
