/*
 * On Awake, removes every Collider on this object and its children. Start then yields each frame
 * until Resources.UnloadUnusedAssets has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class fpsFixer : MonoBehaviour {

	public bool removeMaterials;
	public bool replaceShader;
	public bool removeContourDrawable=true;

	void Awake(){
		Shader newShader=Shader.Find("Unlit/Transparent");
		Renderer[] renderers = GetComponentsInChildren<Renderer> ();

		Collider[] colliders = GetComponentsInChildren<Collider> ();
		// Destroy takes effect at the end of the frame, so the colliders still exist for the rest
		// of Awake.
		foreach (Collider collider in colliders) {
			Destroy (collider);
		}

	}

	IEnumerator Start ()
	{
		AsyncOperation unloading = Resources.UnloadUnusedAssets();
		while (!unloading.isDone)
		{
			yield return null;
		}
		yield break;
	}
}
