using UnityEngine;

/// <summary>
/// An empty component that has the same name as the PlayMaker action of the same name; it does
/// nothing.
/// </summary>
public class PE_ComparePlatform : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
