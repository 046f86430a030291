/*
 * Scrolls the target renderer's main texture offset sideways by a fixed step each frame, so the
 * surface appears to move.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_MoveKonveerUV : FsmStateAction
	{
		public FsmOwnerDefault konveer;
		public FsmFloat speed;
		public MoveDirection moveDirection = MoveDirection.Right;

		private UnityEngine.GameObject _konveer;
		private float _speed;

		public RM_MoveKonveerUV()
		{}

		public override void OnEnter()
		{
			_konveer = Fsm.GetOwnerDefaultTarget(konveer);
			_speed = Mathf.Abs(speed.Value);
		}

		private void DoMove()
		{
			if(this.moveDirection == MoveDirection.Right)
			{
				// Speed 50 gives a step of 0.005 per frame; Right subtracts it and any other
				// direction adds it, whatever the sign of speed.
				_konveer.GetComponent<Renderer> ().material.mainTextureOffset -= new Vector2 (_speed / 10000, 0);
			}
			else
			{
				_konveer.GetComponent<Renderer> ().material.mainTextureOffset += new Vector2 (_speed / 10000, 0);
			}
		}

		public override void OnUpdate ()
		{
			DoMove();
		}
	}
}
