/*
 * Moves the object by a fixed step each frame until it is within 10 units of finalPos in X-Y, or
 * until it has crossed finalPos on the checked axes. Then it sends finishEvent and finishes.
 * OnEnter records which side of finalPos the object starts on for each axis. Each DoMove compares
 * the current side with that record and tests the stop conditions before stepping.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_MoveObjBySpeed : FsmStateAction {
		
		public FsmOwnerDefault obj;
		public FsmFloat xSpeed;
		public FsmFloat ySpeed;
		public FsmBool checkX;
		public FsmBool checkY;
		public FsmVector3 finalPos;
		public FsmEvent finishEvent;
		
		GameObject _go;
		float _xSpeed;
		float _ySpeed; 
		
		/// <summary>
		/// Side of finalPos at entry for each axis: Plus when the object's coordinate is at or
		/// above the target's.
		/// </summary>
		Sign xNeedSign;
		Sign yNeedSign;
		Sign xSign;
		Sign ySign;
		bool xSignRes;
		bool ySignRes;
		
		public override void OnEnter()
		{
			_go=Fsm.GetOwnerDefaultTarget(obj);
			_xSpeed=xSpeed.Value;
			_ySpeed=ySpeed.Value;
			
			xNeedSign = GetSign(Vector3ToVector2(_go.transform.position).x - Vector3ToVector2(finalPos.Value).x);
			yNeedSign = GetSign(Vector3ToVector2(_go.transform.position).y - Vector3ToVector2(finalPos.Value).y);
				
		}
		
		Sign GetSign(float number)
		{
			if (number >= 0)
				return Sign.Plus;
			else
				return Sign.Minus;
		}
		
		bool CompareSign(Sign currentSign, Sign needSign)
		{
			if (currentSign == needSign)
				return true;
			else
				return false;
		}
		
		Vector2 Vector3ToVector2(Vector3 vect)
		{
			return new Vector2(vect.x,vect.y);
		}
		
		/// <summary>
		/// With both axes checked, both must have crossed. With neither checked, this returns false
		/// and only the distance test can end the move.
		/// </summary>
		bool SignSummer()
		{
			if (checkX.Value == true && checkY.Value == false)
			{
				return xSignRes;
			}
			else if (checkX.Value == false && checkY.Value == true)
			{
				return ySignRes;
			}
			else if (checkX.Value == true && checkY.Value == true)
			{
				return xSignRes && ySignRes;
			}
			else 
				return false;
		}
		
		void DoMove()
		{		
			xSign = GetSign(Vector3ToVector2(_go.transform.position).x - Vector3ToVector2(finalPos.Value).x);
			ySign = GetSign(Vector3ToVector2(_go.transform.position).y - Vector3ToVector2(finalPos.Value).y);
				
			// An axis counts as crossed once its sign differs from the starting one, and only if
			// that axis is checked.
			xSignRes = checkX.Value && !CompareSign(xSign, xNeedSign);
			ySignRes = checkY.Value && !CompareSign(ySign, yNeedSign);
			
			// The stop test runs before the step, so the object stops on the frame it comes within
			// 10 units.
			if (Vector2.Distance(Vector3ToVector2(_go.transform.position), Vector3ToVector2(finalPos.Value)) < 10f || SignSummer() )
			{
				Fsm.Event(finishEvent);
				Finish();
				return;
			}
			// Speeds are applied per frame without Time.deltaTime and scaled by 1/100: xSpeed 50
			// moves 0.5 units each frame.
			_go.transform.position += new Vector3(_xSpeed/100f,_ySpeed/100f,0);
		}
		
		public override void OnUpdate()
		{
			DoMove();
		}
		
	}
}
