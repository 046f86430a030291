/*
 * Sets a camera's position and orthographic size once in Awake, choosing the values by aspect
 * ratio. It then activates every non-null object in SetActiveGameObjects. The target is this
 * object's own camera when CorrectThisCam is set, and Camera.main otherwise.
 */
using UnityEngine;

public class CorrectCameraSizeAndPos : MonoBehaviour {
	public float CameraXShift;
	public float CameraYShift;
	public bool CorrectThisCam;

	/// <summary>
	/// Forces size 772 in every aspect band except the widest.
	/// </summary>
	[SerializeField] private bool CorrectOnMap;

	[SerializeField] private bool UseXcamSizeForse;
	public GameObject[] SetActiveGameObjects;
	public float XcamSize;
	public float XcamPosY;

	public float XCamSize2;

	private void CorrectCameraSizeAndPosFunc (Camera cam) {
		// Skips the aspect bands and always applies XcamSize together with the CameraXShift and
		// XcamPosY shift.
		if (UseXcamSizeForse) {
			cam.transform.position += new Vector3 (CameraXShift, XcamPosY, 0);
			cam.orthographicSize = XcamSize;
			return;
		}

		// Bands are checked from the widest down: aspect 1.78 falls in the 1.7 band and gets size
		// 681. Below 1.49 the camera is moved back to the origin instead of being shifted.
		float __aspect = cam.aspect;
		if (__aspect >= 2.1666f) {
			cam.transform.position += new Vector3 (CameraXShift, XcamPosY);
			cam.orthographicSize = UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name == "StartScreen" ? 686.49f : XcamSize;
		} else if (__aspect >= 1.9f) {
				cam.transform.position += new Vector3 (CameraXShift, XcamPosY, 0);
				cam.orthographicSize = CorrectOnMap ? 772 : XcamSize;
		} else if (__aspect >= 1.7f) {
				cam.transform.position += new Vector3 (CameraXShift, CameraYShift, 0);
				cam.orthographicSize = CorrectOnMap ? 772 : 681;
		} else if (__aspect >= 1.49f) {
				cam.transform.position += new Vector3 (CameraXShift, CameraYShift, 0);
				cam.orthographicSize = CorrectOnMap ? 772 : 683;
		} else {
			cam.transform.position = new Vector3 (0, 0, cam.transform.position.z);
			cam.orthographicSize = CorrectOnMap ? 772 : 768;
		}
	}

	void Awake () {
		if (CorrectThisCam) {
			CorrectCameraSizeAndPosFunc (transform.GetComponent<Camera> ());
		} else {
			CorrectCameraSizeAndPosFunc (Camera.main);
		}
		if (SetActiveGameObjects != null && SetActiveGameObjects.Length > 0) {
			for (int i = 0; i < SetActiveGameObjects.Length; i++) {
				if (SetActiveGameObjects [i] != null) {
					SetActiveGameObjects [i].SetActive (true);
				}
			}
		}
	}

}
