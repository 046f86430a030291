/*
 * Lets the player drag an object with the pointer, in local or world space, while keeping the grab
 * offset. One axis can be locked and the other axes are clamped to set bounds. Releasing the
 * button sends onTap if the drag was short and onMouseUp otherwise. The action never calls Finish.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Lower and upper bound for one axis of the dragged position.
	/// </summary>
	public class Extr {
		public FsmFloat min;
		public FsmFloat max;
	}
	public class RM_SwitchSound : FsmStateAction
	{
		[RequiredField] public FsmOwnerDefault movementGO;
		[RequiredField] public FsmEvent onMouseUp;
		public FsmEvent onTap;

		[UIHint(UIHint.FsmBool)]
		[ActionSection("Block AXIS")]
		public FsmBool axisX = false;
		[UIHint(UIHint.FsmBool)]
		public FsmBool axisY = false;

		public Extr extrX;
		public Extr extrY;

		public Space space = Space.Self;

		private Transform _transfGO;
		private Vector3 _delta;
		private Vector3 _moveVect;
		private Vector3 _currentPos;
		private int framesCount;

		public override void OnEnter()
		{
			framesCount = 1;
			_transfGO = Fsm.GetOwnerDefaultTarget(movementGO).transform;

			if (space== Space.Self)
			{
				_currentPos = _transfGO.localPosition;
				// Pointer minus object position at press, so the object keeps its grab point
				// instead of snapping its origin to the pointer.
				_delta =  UnityEngine.Camera.main.ScreenPointToRay(InputMT.mousePosition).origin-_transfGO.localPosition;
			} else {
				_currentPos = _transfGO.position;
				_delta =  UnityEngine.Camera.main.ScreenPointToRay(InputMT.mousePosition).origin-_transfGO.position;
			}

			_delta.z=0;
		}
			
		public override void OnUpdate ()
		{
			// Starts at 1 on entry, so the first update sees 2.
			framesCount ++;

			if(InputMT.GetMouseButton(0))
			{
				if (space== Space.Self)
				{
					_currentPos = _transfGO.localPosition;
				} else {
					_currentPos = _transfGO.position;
				}
				
				if(!axisX.Value && !axisY.Value)
				{
					_moveVect = UnityEngine.Camera.main.ScreenPointToRay (InputMT.mousePosition).origin - _delta;
					_currentPos = new Vector3 (_moveVect.x, _moveVect.y, _currentPos.z);

					if (_currentPos.x < extrX.min.Value) 
					{
						// Min is checked before max, so if min exceeds max the max wins; with
						// bounds -2..2 a pointer x of 3 becomes 2.
						_currentPos = new Vector3 (extrX.min.Value, _currentPos.y, _currentPos.z);
					}
					if (_currentPos.x > extrX.max.Value) 
					{
						_currentPos = new Vector3 (extrX.max.Value, _currentPos.y, _currentPos.z);
					}
					if (_currentPos.y < extrY.min.Value) 
					{
						_currentPos = new Vector3 ( _currentPos.x, extrY.min.Value, _currentPos.z);
					}
					if(_currentPos.y > extrY.max.Value) 
					{
						_currentPos = new Vector3 (_currentPos.x, extrY.max.Value, _currentPos.z);
					}

				}
				else if(axisX.Value)
				{
					_moveVect =UnityEngine.Camera.main.ScreenPointToRay(InputMT.mousePosition).origin - _delta;
					_currentPos = new Vector3 (_currentPos.x,_moveVect.y,_currentPos.z);

					if (_currentPos.y < extrY.min.Value) 
					{
						_currentPos = new Vector3 ( _currentPos.x, extrY.min.Value, _currentPos.z);
					}
					if(_currentPos.y > extrY.max.Value) 
					{
						_currentPos = new Vector3 (_currentPos.x, extrY.max.Value, _currentPos.z);
					}
				}
				else if(axisY.Value)
				{
					_moveVect = UnityEngine.Camera.main.ScreenPointToRay(InputMT.mousePosition).origin - _delta;
					_currentPos = new Vector3 (_moveVect.x, _currentPos.y, _currentPos.z);
					if (_currentPos.x < extrX.min.Value) 
					{
						_currentPos = new Vector3 (extrX.min.Value, _currentPos.y, _currentPos.z);
					}
					if (_currentPos.x > extrX.max.Value) 
					{
						_currentPos = new Vector3 (extrX.max.Value, _currentPos.y, _currentPos.z);
					}
				}

				// Writes in the same space the grab offset was measured in.
				if (space== Space.Self)
				{
					_transfGO.localPosition=_currentPos;
				} else {
					_transfGO.position=_currentPos;
				}
			}

			if(InputMT.GetMouseButtonUp(0))
			{
				// A release within nine updates of entering counts as a tap.
				if(framesCount<=10)
				{
					Fsm.Event(this.onTap);
				}
				else{
					Fsm.Event(this.onMouseUp);
				}
			}
		}
	}
} 
