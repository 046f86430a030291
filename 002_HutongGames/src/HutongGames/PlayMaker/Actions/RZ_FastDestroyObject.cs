/*
 * A PlayMaker action that unparents an object, destroys it and, if asked, detaches its children so
 * they outlive it.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FF2_Velverel")]
	[Tooltip("Destroys a Game Object in 1 frame")]
	public class RZ_FastDestroyObject : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject to destroy.")]
		public FsmGameObject gameObject;

		[Tooltip("Detach children before destroying the Game Object.")]
		public FsmBool detachChildren;

        public override void Reset()
        {
            gameObject = null;
        }

		public override void OnEnter()
		{

			GameObject go = gameObject.Value;
            if (go != null)
            {
                go.transform.parent = null;
                // Destroy takes effect at the end of the frame, so the transform can still be used
                // for DetachChildren below.
                Object.Destroy(go);
                if (detachChildren.Value)
                {
                    go.transform.DetachChildren();
                }
            }
			
			Finish();
		}
	}
}
