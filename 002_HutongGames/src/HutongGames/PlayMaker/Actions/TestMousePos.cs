/*
 * Each frame outputs the mouse position at z 750 in ResPos, pushing its Y down when the mouse
 * comes close to the sphere on the object named "GUSAK". OnEnter caches the owner capsule's half
 * height, that sphere's world centre and its local radius.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class TestMousePos : FsmStateAction
	{
		public FsmOwnerDefault gameObject;
		public FsmFloat ContX;
		public FsmFloat MouseX;
		public FsmFloat MouseY;
		
		public FsmVector3 ResPos;
		
		private float gusakRad;
		private float deltaYLittle;
		private float deltaYBig;
		private float StartY;
		private float X;
		
		private float rad;
		private float resY;

		private Vector3 center;
		
		
		public override void OnEnter()
		{
			rad = Fsm.GameObject.gameObject.GetComponent<CapsuleCollider>().height / 2;
			center = GameObject.Find("GUSAK").transform.TransformPoint (GameObject.Find("GUSAK").GetComponent<SphereCollider>().center);
			gusakRad = GameObject.Find("GUSAK").GetComponent<SphereCollider>().radius;
		}
		
		public override void OnUpdate()
		{
			var PosZ = new Vector3(center.x, center.y,0);
			var mauspos = new Vector3(MouseX.Value, MouseY.Value,0);

			// With gusakRad 1.5 and rad 1, and the mouse directly above or below the centre in X,
			// the threshold is 1 + 1 = 2.
			deltaYBig = Mathf.Sqrt(Mathf.Pow(gusakRad / 1.5f + rad, 2) - Mathf.Pow((Mathf.Abs(MouseX.Value) - Mathf.Abs(center.x)) * 1.7f, 2));
			deltaYLittle = Mathf.Sqrt(Mathf.Pow(Vector3.Distance(PosZ, mauspos),2) - Mathf.Pow(Mathf.Abs(MouseX.Value) - Mathf.Abs(center.x), 2));
			
			// A negative value under a square root gives NaN, which makes this comparison false
			// and keeps the unshifted position.
			if (deltaYLittle < deltaYBig) {
				resY = MouseY.Value - (deltaYBig - deltaYLittle);
				ResPos.Value = new Vector3(MouseX.Value, resY, 750);
			} else {
				ResPos.Value = new Vector3(MouseX.Value, MouseY.Value, 750);	
			}
		}
	}
}
