/*
 * A PlayMaker action that sets a string to Middle when the owner's mesh is at least 1.5 times
 * taller than it is wide. Otherwise the string is left unchanged.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
	public class Velverel_Blast_GetMeshSize : FsmStateAction {
		public FsmString size;

		public override void OnEnter ()
		{
			Bounds electedMeshFilter = Owner.GetComponent<MeshFilter>().sharedMesh.bounds;
			// Example: bounds 3 high and 2 wide give a ratio of 1.5, so the result is Middle.
			if(electedMeshFilter.size.y/electedMeshFilter.size.x >= 1.5f)
			{
				size.Value = "Middle";
			}
			Debug.Log(Owner.name + " " + electedMeshFilter.size.y +" "+ electedMeshFilter.size.x +
				electedMeshFilter.size.y);
			Finish();
		}
	}
}
