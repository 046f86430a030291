/*
 * On start, sends a hello message on the defaults channel through AndroidMessages. It then fills
 * its first child's Text with the messages read back from the defaults channel and, after a line
 * break, from IAPShares, each followed by a space.
 */
using UnityEngine;
using RENNOVIA.Services.Android;

using UnityEngine.UI;

public class AN_TestAppCommunication : MonoBehaviour {

	// Use this for initialization
	void Start () {
		AndroidMessages.SendMessage (AndroidMessages.SendAction.defaults, "FF2_ANDOID_HELLO");

		Text text_A = transform.GetChild (0).GetComponent<Text> ();

		string[] messages = AndroidMessages.ReadMessages (AndroidMessages.SendAction.defaults);
		text_A.text = string.Empty;
		if(messages!=null)
		foreach (string message in messages) {
				text_A.text += message + " ";
		}



		text_A.text += "\n";

		messages = AndroidMessages.ReadMessages (AndroidMessages.SendAction.IAPShares);
		if(messages!=null)
			foreach (string message in messages) {
				text_A.text += message + " ";
			}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
