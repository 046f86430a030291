/*
 * Moves one spawned fanfare from its current position to a target over a given number of seconds,
 * then destroys it. The controller adds this component to each clone and calls the four-argument
 * Move. That call passes the clip to the required explosion component, optionally turns the object
 * and starts the interpolation. StopCoroutine sets a flag that ends the move and leaves the object
 * in place.
 */
using System.Collections;
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

[RequireComponent(typeof(Total_fanfares_explosion))]
public class Total_fanfares_move : IMover {
	public Vector3 vec3FinishMove;
	public float timeMove;

	bool stopCoroutine;

	public override void Move() {
		StartCoroutine(MoveToPosition(transform, vec3FinishMove, timeMove));
	}

	public override void Move(Vector3 vec3FinishMove, float timeMove, AudioClip sound, bool rotate) {
		this.timeMove = timeMove;
		this.vec3FinishMove = vec3FinishMove;
		GetComponent<Total_fanfares_explosion>().sound = sound;
		if (rotate) {
			Rotate();
		}
		StartCoroutine(MoveToPosition(transform, vec3FinishMove, timeMove));
	}

	public override void StopCoroutine() {
		stopCoroutine = true;
	}

	/// <summary>
	/// Keeps only the z and w parts of the look rotation from the target toward the object, so it
	/// turns about Z.
	/// </summary>
	public void Rotate() {
		transform.rotation = new Quaternion(0, 0, Quaternion.LookRotation(transform.position - vec3FinishMove, Vector3.forward).z, Quaternion.LookRotation(transform.position - vec3FinishMove, Vector3.forward).w);
	}

	IEnumerator MoveToPosition(Transform transform, Vector3 position, float timeToMove) {
		var currentPos = transform.position;
		var t = 0f;
		while (t < 1) {
			// Lerp clamps t at 1, so the last step lands exactly on the target. For example, 5 s
			// at 60 fps takes about 300 frames.
			t += Time.deltaTime / timeToMove;
			transform.position = Vector3.Lerp(currentPos, position, t);
			yield return null;
			if (stopCoroutine) {
				yield break;
			}
		}
		Destroy(gameObject);
	}
}
