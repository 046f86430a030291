/*
 * Each frame nudges every direct child by -1, 0 or 1 unit on x and y.
 */
using UnityEngine;

public class mover : MonoBehaviour {
	void Update() {
		foreach (Transform t in transform) {
			t.position += Vector3.up * Random.Range(-1,2) + Vector3.right * Random.Range(-1,2);
		}
	}
}
