/*
 * Drags the target object with the pointer. OnEnter records the offset between the pointer's world
 * position and the object, or a given point. OnUpdate keeps that offset while the button is held,
 * can scale the object up on press and can move it in z. Releasing the button sends onMouseUp, and
 * OnExit undoes the scale.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_FollowMouse : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault movementGO;
		public FsmFloat scaleMultiplier;
		[RequiredField]
		public FsmEvent onMouseUp;
		public FsmFloat z;
		public FsmBool resetZ;
		public FsmVector3 calcDeltaAboutThisPos;
		private float _startZ;
		private Transform _transfGO;
		private Vector3 _delta;
		private bool _scaled;

		public RM_FollowMouse()
		{
			this.z = new FsmFloat { UseVariable = true };
			this.calcDeltaAboutThisPos = new FsmVector3 { UseVariable = true };
		}

		public override void OnEnter()
		{
			this._transfGO = base.Fsm.GetOwnerDefaultTarget(this.movementGO).transform;
			this._startZ = this._transfGO.position.z;
			this._scaled = false;
			// Multipliers below 1 are raised to 1, so dragging never shrinks the object. The new
			// value is written back into the variable.
			if (this.scaleMultiplier.Value < 1f)
			{
				this.scaleMultiplier.Value = 1f;
			}
			if (this.calcDeltaAboutThisPos.IsNone || this.calcDeltaAboutThisPos == null)
			{
				// The ray origin is the pointer's world position on the camera's near plane. The
				// offset keeps the grab point under the pointer instead of jumping the object's
				// centre onto it.
				this._delta = Camera.main.ScreenPointToRay(InputMT.mousePosition).origin - this._transfGO.position;
			}
			else
			{
				this._delta = Camera.main.ScreenPointToRay(InputMT.mousePosition).origin - this.calcDeltaAboutThisPos.Value;
			}
			// Only the X-Y offset is kept; z is set separately each frame.
			this._delta.z = 0f;
		}

		public override void OnUpdate()
		{
			if (InputMT.GetMouseButtonDown(0) && !this._scaled)
			{
				// _scaled limits the enlargement to once per state entry.
				this._transfGO.localScale *= this.scaleMultiplier.Value;
				this._scaled = true;
			}
			if (InputMT.GetMouseButton(0))
			{
				this._transfGO.position = Camera.main.ScreenPointToRay(InputMT.mousePosition).origin - this._delta;
				// Depth is the start z plus the optional z offset: start 5 and z −1 give 4.
				this._transfGO.position = new Vector3(this._transfGO.position.x, this._transfGO.position.y, (!this.z.IsNone) ? (this.z.Value + this._startZ) : this._startZ);
			}
			if (InputMT.GetMouseButtonUp(0))
			{
				if (this.resetZ.Value)
				{
					this._transfGO.position = new Vector3(this._transfGO.position.x, this._transfGO.position.y, this._startZ);
				}
				base.Fsm.Event(this.onMouseUp);
			}
		}

		public override void OnExit()
		{
			if (this._scaled)
			{
				// Dividing by the same multiplier brings the object back to its size before the
				// press.
				this._transfGO.localScale /= this.scaleMultiplier.Value;
				this._scaled = false;
			}
		}
	}
}
