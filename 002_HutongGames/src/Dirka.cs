using UnityEngine;

/// <summary>
/// After a particle collision, reads the particles of PS for one frame and writes the buffer back
/// when any particle is near this object's height.
/// </summary>
public class Dirka : MonoBehaviour {

	public GameObject PS;
	private ParticleSystem part;
	private ParticleSystem.Particle[] p;
	private GameObject col;

	// Use this for initialization
	void Start () {
		
		part = PS.GetComponent<ParticleSystem>();
		// The buffer is sized by the maximum particle count, so every live particle can be read.
		p = new ParticleSystem.Particle[part.main.maxParticles];
	}

	void OnParticleCollision(GameObject collider){

		col = collider;
	}
	
	// Update is called once per frame
	void Update () {
		if (col) {
			int count = part.GetParticles (p);
			for (int i = 0; i < count; i++) {
				Vector3 globalV3 = PS.transform.TransformPoint (p [i].position);
				if (Mathf.Abs (globalV3.y - gameObject.transform.position.y) < 0.0001) {
					part.SetParticles (p, count);
				}
			}
		}
		// The flag is cleared every frame, so a collision is handled only in the frame after it
		// was reported.
		col = null;
	}
}
