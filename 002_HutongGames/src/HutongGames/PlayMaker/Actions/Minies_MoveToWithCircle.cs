/*
 * Moves the owner to target in time seconds while circling around the straight path. OnEnter
 * shifts the centre line by one radius and takes the starting angle from the travel direction.
 * OnUpdate slides a centre along that line and adds a rotating radius offset, completing
 * numOfHalfs half-turns over the trip. At the end it snaps to target and finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Minies")]
	public class Minies_MoveToWithCircle : FsmStateAction
	{
		public FsmOwnerDefault owner;
		public FsmVector3 target;
		public FsmFloat time;
		public FsmFloat radius;
		public FsmInt numOfHalfs;
		private GameObject go;
		private float alpha;
		private float t;
		private Vector2 direct;
		private Vector3 startPos;
		private Vector3 endPos;
		private Vector3 deltaPos;
		private Vector3 pos;

		public override void OnEnter()
		{
			this.go = base.Fsm.GetOwnerDefaultTarget(this.owner);
			this.startPos = this.go.transform.position;
			this.endPos = this.target.Value;
			this.deltaPos = this.endPos - this.startPos;
			// Unit direction in X-Y; the Vector2 conversion drops z.
			this.direct = this.deltaPos / this.deltaPos.magnitude;
			this.t = 0f;
			// The centre starts one radius behind the start, so the first offset, which points
			// along direct, lands on the start. With an odd count the last offset points backward,
			// so the centre ends one radius past the end. With an even count it points forward, so
			// the centre ends one radius short.
			if (this.numOfHalfs.Value % 2 == 1)
			{
				Vector3 radiusOffset = -this.direct * this.radius.Value;
				this.startPos += radiusOffset;
				this.endPos -= radiusOffset;
				this.deltaPos = this.endPos - this.startPos;
			}
			else
			{
				Vector3 radiusOffset = -this.direct * this.radius.Value;
				this.startPos += radiusOffset;
				this.endPos += radiusOffset;
			}
			this.alpha = this.alp(this.direct);
		}

		public override void OnUpdate()
		{
			this.t += Time.deltaTime;
			if (this.t < this.time.Value)
			{
				this.pos = this.startPos + this.deltaPos * this.t / this.time.Value;
				// Over the whole time, alpha grows by numOfHalfs·π; for example, 3 gives one and a
				// half turns.
				this.alpha += Time.deltaTime / this.time.Value * (float)this.numOfHalfs.Value * Mathf.PI;
				this.pos += new Vector3(this.radius.Value * Mathf.Cos(this.alpha), this.radius.Value * Mathf.Sin(this.alpha), 0f);
				this.go.transform.position = this.pos;
			}
			else
			{
				this.go.transform.position = this.target.Value;
				base.Finish();
			}
		}

		public float alp(Vector2 dir)
		{
			// Acos gives 0..π; a negative y mirrors it into π..2π, giving the full angle of dir.
			float angle = Mathf.Acos(dir.x);
			if (dir.y < 0f)
			{
				angle = 2f * Mathf.PI - angle;
			}
			return angle;
		}
	}
}
