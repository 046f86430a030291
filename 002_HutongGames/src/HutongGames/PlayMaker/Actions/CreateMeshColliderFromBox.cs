/*
 * Gives the owner a MeshCollider built from a flat quad that covers the X-Y face of its
 * BoxCollider at local z 0.01. It then disables the box and finishes within the same call.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class CreateMeshColliderFromBox : FsmStateAction
	{
		public FsmOwnerDefault own;
		private BoxCollider box;
		private Vector3 size;
		private Vector3 center;

		public override void OnEnter()
		{
			GameObject ownerDefaultTarget = base.Fsm.GetOwnerDefaultTarget(this.own);
			this.box = ownerDefaultTarget.GetComponent<BoxCollider>();
			// Half extents, so each corner is the center ± size/2.
			this.size = this.box.size / 2f;
			this.center = this.box.center;
			Mesh mesh = new Mesh();
			mesh.name = "Scripted_New_Mesh";
			mesh.vertices = new Vector3[]
			{
				new Vector3(-this.size.x + this.center.x, -this.size.y + this.center.y, 0.01f),
				new Vector3(this.size.x + this.center.x, -this.size.y + this.center.y, 0.01f),
				new Vector3(this.size.x + this.center.x, this.size.y + this.center.y, 0.01f),
				new Vector3(-this.size.x + this.center.x, this.size.y + this.center.y, 0.01f)
			};
			mesh.uv = new Vector2[]
			{
				new Vector2(0f, 0f),
				new Vector2(0f, 1f),
				new Vector2(1f, 1f),
				new Vector2(1f, 0f)
			};
			// Two triangles, 0-2-1 and 0-3-2, split the quad along the diagonal from corner 0 to
			// corner 2.
			mesh.triangles = new int[]
			{
				0,
				2,
				1,
				0,
				3,
				2
			};
			mesh.RecalculateNormals();
			MeshCollider meshCollider = ownerDefaultTarget.AddComponent<MeshCollider>();
			meshCollider.sharedMesh = mesh;
			// The box is disabled, not removed, so it stays on the object.
			this.box.enabled = false;
			base.Finish();
		}
	}
}
