/*
 * PlayMaker action that copies meshes and materials between two hierarchies. Each direct child of
 * Atlases is matched by name under To, and its renderer data is copied onto the first child of
 * that match. The copy then recurses through both trees in parallel by child index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HutongGames.PlayMaker.Actions
{
	public class MatSetter : FsmStateAction
	{
		[RequiredField]
		
        public FsmOwnerDefault gameObject;
		
        public FsmGameObject Atlases;
		
        public FsmGameObject To;


		public override void OnEnter()
		{
			foreach (Transform atlas in Atlases.Value.transform)
			{
				GameObject atlas2 = To.Value.FindChild(atlas.name);
				if (atlas2 != null)
				{
					// The copy targets the match's first child, not the match itself, so each
					// match needs at least one child.
					getRenderer(atlas.gameObject, atlas2.transform.GetChild(0).gameObject);
				}
			}
			Finish();
		}
		
        /// <summary>
        /// Shared mesh and material are assigned by reference, so target and source end up using
        /// the same assets and no copies are made.
        /// </summary>
        private void getRenderer(GameObject obj, GameObject obj2)
		{
			if (obj.GetComponent<MeshFilter>() != null)
			{
				obj2.GetComponent<MeshFilter>().sharedMesh = obj.GetComponent<MeshFilter>().sharedMesh;
			}
			if (obj.GetComponent<MeshRenderer>() != null)
			{
				obj2.GetComponent<MeshRenderer>().sharedMaterial = obj.GetComponent<MeshRenderer>().sharedMaterial;
			}
			// Children are paired by index, so GetChild throws if a target level has fewer
			// children than the source; the target also needs the MeshFilter or MeshRenderer that
			// the source has.
			for (int i = 0; i < obj.transform.childCount; i++)
			{
				getRenderer(obj.transform.GetChild(i).gameObject, obj2.transform.GetChild(i).gameObject);
			}
		}
	}
}
