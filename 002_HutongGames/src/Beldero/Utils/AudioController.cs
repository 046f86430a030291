// The maker's audio controller: plays clips as AudioSources on its own object, one per sound (found by clip name),
// and removes each one when it has finished.
using UnityEngine;

namespace Beldero.Utils
{
	public class AudioController: MonoBehaviourSingleton<AudioController>
	{
		public AudioSource Play( AudioClip clip, float volume, float pitch, bool loop )
		{
			AudioSource source = gameObject.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.pitch = pitch;
			source.loop = loop;
			source.Play();
			return source;
		}

		void Update()
		{
			foreach( AudioSource source in GetComponents<AudioSource>() )
			{
				if( !source.isPlaying )
				{
					Destroy( source );
				}
			}
		}
	}
}
