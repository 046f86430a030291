/*
 * MonoBehaviour whose mouse-down handler has an empty body, so clicks on it do nothing.
 */
using UnityEngine;

public class UAnal_PlayButton : MonoBehaviour {

	void OnMouseDown()
    {
    }
}
