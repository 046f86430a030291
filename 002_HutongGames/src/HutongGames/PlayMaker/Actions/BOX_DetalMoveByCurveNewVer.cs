/*
 * Moves the owner along a ballistic arc from its current position to TargetPosition, with the apex
 * arcHeight above the higher endpoint and a downward acceleration of Gravity. OnEnter solves the
 * flight time and launch speeds and writes the total time to storeTime. OnUpdate advances a clock
 * and evaluates the parabola each frame, keeping z at its start value. Once the time is up, it
 * snaps to the target and finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NotStandartMove")]
	public class BOX_DetalMoveByCurveNewVer : FsmStateAction
	{
		public FsmOwnerDefault gameObject;
		public FsmVector3 TargetPosition;
		public FsmFloat arcHeight;
		public FsmFloat Gravity;
		public FsmFloat storeTime;
		public FsmEvent FinishEvent;
		private GameObject go;
		private float x1;
		private float x2;
		private float xm;
		private float y1;
		private float y2;
		private float ym;
		private float a;
		private float b;
		private float c;
		private float h;
		private float dh;
		private float vx;
		private float vy1;
		private float vy2;
		private float t;
		private float t1;
		private float t2;
		private float g;
		private float z;
		private float time;

		public override void OnEnter()
		{
			this.time = 0f;
			this.go = base.Fsm.GetOwnerDefaultTarget(this.gameObject);
			Vector3 position = this.go.transform.position;
			Vector3 target = this.TargetPosition.Value;
			this.x1 = position.x;
			this.x2 = target.x;
			this.y1 = position.y;
			this.y2 = target.y;
			this.z = position.z;
			float cameraTopY = Camera.main.orthographicSize + Camera.main.transform.position.y;
			// Apex height: start y 0, target y 2 and arcHeight 1 give ym 3, so h is 3 and dh is 1.
			this.ym = Mathf.Max(this.y1, this.y2) + this.arcHeight.Value;
			this.h = Mathf.Abs(this.ym - this.y1);
			this.dh = Mathf.Abs(this.ym - this.y2);
			this.g = this.Gravity.Value;
			// Launch speed needed to climb h, from v² = 2gh. With h 3 and g 10, vy1 ≈ 7.75 and t1
			// ≈ 0.77 s; dh 1 gives t2 ≈ 0.45 s, so t ≈ 1.22 s.
			this.vy1 = Mathf.Sqrt(this.h * (2f * this.g));
			this.vy2 = Mathf.Sqrt(this.dh * (2f * this.g));
			this.t1 = this.vy1 / this.g;
			this.t2 = this.vy2 / this.g;
			this.t = this.t1 + this.t2;
			// Horizontal speed is constant, so x covers the whole span in the total time t.
			this.vx = (this.x2 - this.x1) / this.t;
			this.xm = this.x1 + this.vx * this.t1;
			this.storeTime.Value = this.t;
		}

		public override void OnUpdate()
		{
			this.time += Time.deltaTime;
			if (this.time > this.t)
			{
				// The final snap puts the object exactly on the target, including the target's z.
				this.go.transform.position = this.TargetPosition.Value;
				if (this.FinishEvent != null)
				{
					base.Fsm.Event(this.FinishEvent);
				}
				base.Finish();
			}
			else
			{
				float x = this.x1 + this.vx * this.time;
				// y = y1 + vy1·t − g·t²/2 peaks at ym when time equals t1 and comes back down to
				// y2 at t.
				float y = this.y1 + this.vy1 * this.time - this.g * this.time * this.time / 2f;
				this.go.transform.position = new Vector3(x, y, this.z);
			}
		}
	}
}
