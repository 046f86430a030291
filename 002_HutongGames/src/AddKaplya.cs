/*
 * Counts particle hits on anything not named "Plane", switches from the ventil sound to the MoetGO
 * sound while hits keep arriving, and fades a renderer under the hit object as hits add up. The
 * count is mirrored into the name of the object tagged "counter", and a name of "-1" resets it.
 */
using UnityEngine;

public class AddKaplya : MonoBehaviour {

	private int Counter;
	private GameObject coll;

	private AudioClip moet;

	public GameObject ventil;
	private AudioSource VentilSource;

	public GameObject MoetGO;

	public GameObject counter;
	private int prevCounter;

	private GameObject gryaz;

	// Use this for initialization
	void Start () 
	{
		VentilSource = ventil.GetComponent<AudioSource> ();
		moet = AN_SoundLoader.GetAudioclip("VODA_MOET");
	}

	void OnParticleCollision(GameObject collider)
	{
		if(collider.name != "Plane"){
			
			coll = collider;

			if (GameObject.FindWithTag ("counter").name == "-1") 
			{
				Counter = 0;
			}
			
			Counter++;
			VentilSource.enabled = false;
			if (!MoetGO.GetComponent<AudioSource> ().enabled) {
				MoetGO.GetComponent<AudioSource> ().enabled = true;
			}
			GameObject.FindWithTag ("counter").name = Counter.ToString ();
		}
	}

	void Update(){
		// No hit arrived since the last frame, so the sound goes back to the ventil source.
		if (prevCounter == Counter) {
			MoetGO.GetComponent<AudioSource> ().enabled = false;
			VentilSource.enabled = true;
		}

		prevCounter = Counter;

		if (coll) {
			
			float koefer = Counter;
			if(counter.name == "-1")
			{
				Counter = 0;
				koefer = 0;
			}

			if (coll.gameObject.transform != null && coll.gameObject.transform.childCount > 0 && coll.gameObject.transform.GetChild (0).childCount > 0 && coll.gameObject.transform.GetChild (0).GetChild (0).childCount > 0) {
					gryaz = coll.gameObject.transform.GetChild (0).GetChild (0).GetChild (0).gameObject;
					Color c = gryaz.GetComponent<Renderer> ().material.color;
					// Alpha falls linearly with hits: 65 hits give 1 - 65/130 = 0.5.
					c.a = 1f - (koefer / 130);
					gryaz.GetComponent<Renderer> ().material.SetColor ("_Color", c);
					coll = null;
			} 
		}
	}

}
