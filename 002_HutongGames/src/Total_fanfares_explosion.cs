/*
 * Plays an explosion effect when touched. On start it plays the second clip of the first child's
 * Animation as an idle. When the pointer enters while the primary button is held, it disables its
 * collider, plays the sound and the first clip at animationSpeed, waits for the clip to end and
 * destroys the object.
 */
using UnityEngine;
using System.Collections;
using Beldero.Utils;
using System.Collections.Generic;

public class Total_fanfares_explosion : MonoBehaviour {

	public AudioClip sound;

	Animation anim;
	public float animationSpeed = 0.75f;
	
	List<AnimationState> animList = new List<AnimationState>();
	
	// Use this for initialization
	void Start () {

		anim = transform.GetChild (0).GetComponent<Animation> ();


		foreach (AnimationState state in anim) 
		{
			animList.Add(state);
		}

		if (animList.Count > 1) 
		{
			anim.Play(animList[1].name);
		}
	}

	public void OnMouseEnter()
	{
		if (InputMT.GetMouseButton(0))
		{
			// The collider is disabled first so that a second enter cannot start the coroutine
			// again.
			GetComponent<BoxCollider>().enabled = false;
			StartCoroutine(PlayAnim());
		}
	}
	IEnumerator PlayAnim()
	{
		Beldero.Utils.Audio.PlaySound (sound, 1, 1);
		ResetAnimation(transform.GetChild(0).gameObject);

		if (animList[0] != null) 
		{
			anim[animList[0].name].speed = animationSpeed;
			anim.Play(animList[0].name); 
			
			do
			{
				yield return null;
			} while (anim.isPlaying);
		}
		
		Kill();
		
	}
	void Kill () 
	{
		Destroy(gameObject);
		// Destroy takes effect at the end of the frame, so this GetComponent still finds the
		// sibling component.
		GetComponent<Total_fanfares_move>().StopCoroutine();
	}
	void ResetAnimation(GameObject go)
	{ 
		if (go) 
		{ 
			Animation anim = go.GetComponent<Animation>(); 
			if (anim != null) 
			{ 
				foreach (AnimationState state in anim) 
				{ 
					string name = state.name; 
					if (anim.IsPlaying(name)) 
					{ 
						anim[name].time = 0.0f; 
						anim[name].enabled = true;
						anim.Sample(); 
						anim[name].enabled = false;

						// Also destroys any AudioSource on the AudioController whose clip name
						// matches the name of the animation state being reset.
						foreach(AudioSource item in Beldero.Utils.MonoBehaviourSingleton<AudioController>.Instance.transform.GetComponents<AudioSource>())
						{
							if(item.clip.name == name)
								Destroy(item);
						}
					} 
				}
				
			}
		}
	}


}
