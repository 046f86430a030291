/*
 * Spawns one or more copies of a source object, taking position and rotation from the action's
 * fields or from the source. It can then parent, rename, reposition and retag each copy, and it
 * reassigns each copy's renderer shaders by name. It can unload unused assets afterwards and
 * finishes unless DontUseFinish is set.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.GameObject)]
	[Tooltip("Creates a Game Object, usually from a Prefab.")]
	public class RZ_CreateObject : FsmStateAction
	{
		[RequiredField]
		[Tooltip("GameObject to create. Usually a Prefab.")]
		public FsmGameObject gameObject;
		[UIHint(UIHint.Tag)]
		public FsmString tag;
		
		[Tooltip("Position. If a Spawn Point is defined, this is used as a local offset from the Spawn Point position.")]
		public FsmVector3 position;
		[Tooltip("Rotation. NOTE: Overrides the rotation of the Spawn Point.")]
		public FsmVector3 rotation;
		[Tooltip("Optionally store the created object.")]
		[UIHint(UIHint.Variable)]
		public FsmGameObject storeObject;
		[Tooltip("Optionally parent object for the created object.")]
		public FsmOwnerDefault parentObject;
		[Tooltip("Set the local position to 0,0,0 after parenting.")]
		public FsmBool resetLocalPosition;
		[Tooltip("Set the local position to 0,0,0 after parenting.")]
		public FsmBool resetLocalRotation;
		[Tooltip("Optionally new game object get name of source game object.")]
		public FsmBool getSourceObjectName;
		public FsmBool LocalPosition;
		public FsmBool getSourceObjectRotation;
		public FsmBool useUnloadAssets;

		/// <summary>
		/// Zero or less creates nothing, but the unload and finish steps still run.
		/// </summary>
		public FsmInt newObjectCount;

        public bool DontUseFinish;

		public override void Reset ()
		{
			gameObject = null;
			position = new FsmVector3 { UseVariable = true };		
			rotation = new FsmVector3 { UseVariable = true };			
			storeObject = null;
			getSourceObjectName = false;
			newObjectCount = 1;
		}

		// Code that runs on entering the state.
		public override void OnEnter ()
		{
			GameObject go = gameObject.Value;
			if (go != null) {
				// The source's position and rotation are the defaults when the fields are None.
				Vector3 pos = go.transform.position;
				Vector3 rot = go.transform.eulerAngles;
				
				if (position != null && !position.IsNone) {
					pos = position.Value;
				} 
				if (rotation != null && !rotation.IsNone) {
					rot = rotation.Value;
				}
				
				for(int i=0; i<newObjectCount.Value; i++) 
				{
					// getSourceObjectRotation ignores the rotation field and copies the source's
					// rotation.
					var newObject = GameObject.Instantiate (go, pos, Quaternion.Euler (
							!getSourceObjectRotation.Value 
							? rot 
							: go.transform.eulerAngles));
					
					if (getSourceObjectName.Value) {
						newObject.name = go.name;
					}
					
					if (parentObject != null && !parentObject.GameObject.IsNone) {
						// Assigning the parent keeps the copy's world position; the local settings
						// below then adjust it.
						newObject.transform.parent = Fsm.GetOwnerDefaultTarget(parentObject).transform;
					}
					
					// This is overwritten on each pass, so after several copies it holds the last
					// one.
					storeObject.Value = newObject;
					
					if (LocalPosition.Value) {
						newObject.transform.localPosition = position.Value;
					}   
					
					// Runs after LocalPosition, so it overrides it when both are set.
					if (resetLocalPosition.Value) {
						newObject.transform.localPosition = Vector3.zero;
					}

					if (resetLocalRotation.Value) {
						newObject.transform.localEulerAngles = Vector3.zero;
					}

					// A blank or None tag copies the source's tag instead.
					if (!tag.IsNone && !string.IsNullOrEmpty(tag.Value)) {
						newObject.tag = tag.Value;
					} else {
						newObject.tag = go.tag;
					}
					
					// Includes inactive children. Each material's shader is looked up again by its
					// own name, and a name that Shader.Find cannot resolve is logged.
					var renderers = newObject.GetComponentsInChildren<Renderer> (true);
					foreach (var renderer in renderers) {
						var shaderName = renderer.material.shader.name;
						var OrigShader = Shader.Find (shaderName);
						renderer.material.shader = OrigShader;
						
						if (OrigShader == null) {
							Debug.Log (renderer.gameObject.name + " meshName " + shaderName);		
						} 
					}
				}
                
                
			}
			// Runs even when no source was given.
			if (useUnloadAssets.Value) {
				Resources.UnloadUnusedAssets ();
			}

            if (!DontUseFinish)
            {
                Finish();
            }
		}
	}
}
