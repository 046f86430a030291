/*
 * Activates this object's first child when its particles hit an object that has a BoxCollider.
 */
using UnityEngine;

public class Brizgi : MonoBehaviour {

	void OnParticleCollision(GameObject collider)
	{
		Debug.Log (collider.GetComponent<BoxCollider> ());
		Debug.Log (collider.GetComponent<SphereCollider> ());
		if (collider.GetComponent<BoxCollider> ()) {
			gameObject.transform.GetChild (0).gameObject.SetActive (true);
		}
	}
}
