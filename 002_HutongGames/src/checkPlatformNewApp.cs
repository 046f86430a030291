using UnityEngine;

/// <summary>
/// Turns its own object on in Start. Start only runs when the object is already active.
/// </summary>
public class checkPlatformNewApp : MonoBehaviour {

	// Use this for initialization
	void Start () {
            gameObject.SetActive(true);
            
	}
}
