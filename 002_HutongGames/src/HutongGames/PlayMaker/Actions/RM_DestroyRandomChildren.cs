/*
 * Removes a set number of randomly picked children of the target object, one every other frame,
 * and finishes when the count reaches zero.
 */
using System;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_DestroyRandomChildren : FsmStateAction
	{
		public FsmOwnerDefault obj;
		public FsmInt count;
		
		private UnityEngine.Transform _transform;
		private UnityEngine.GameObject ojectToDestr;
		private int index;
		private int childCount;
		private int freeFramesCounter;
			
		public RM_DestroyRandomChildren()
		{}
		
		public override void OnEnter ()
		{
			_transform = Fsm.GetOwnerDefaultTarget(obj).transform;
			
			// Too few children ends the action before any removal.
			if(_transform.childCount < count.Value)
			{
				Finish();
			}
			freeFramesCounter = 1;
		}
		
		public override void OnUpdate ()
		{
			if(freeFramesCounter == 1)
			{
				if(count.Value > 0)
				{
					childCount = _transform.childCount;
					index = UnityEngine.Random.Range(0, childCount);
					ojectToDestr = _transform.GetChild(index).gameObject;
					UnityEngine.Object.Destroy (ojectToDestr);
					count.Value--;
					// Skipping a frame lets Unity's deferred Destroy take effect before childCount
					// is read again.
					freeFramesCounter = 0;
				}
				else Finish();
			}
			else
			{
				freeFramesCounter++;
			}
		}
	}
}
