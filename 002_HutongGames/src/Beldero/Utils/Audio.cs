// The maker's sound player: each sound on its own object "Audio:"+clip name under the main camera (or a given
// parent), which removes itself when the sound has finished or is aborted.
using System.Collections.Generic;
using UnityEngine;

namespace Beldero.Utils
{
	public class Audio: MonoBehaviour
	{
		private static readonly List<Audio> _sounds = new List<Audio>();

		public AudioSource source;

		// Seconds left before a delayed sound starts.
		private float _delay;

		/// <summary>
		/// Plays the sound of that name (Resources/Sounds or the sound bundle); null when there is none.
		/// </summary>
		public static Audio PlaySound( string clipName, float volume = 1f )
		{
			AudioClip clip = AN_SoundLoader.GetAudioclip( clipName );
			if( clip == null )
			{
				Debug.LogWarning( "Audio: no sound " + clipName );
				return null;
			}
			return PlaySound( clip, volume );
		}

		/// <summary>
		/// Plays the clip at a volume and speed (pitch). With unique, a copy of the clip that still sounds is reused
		/// instead of starting another; a delay holds the start back.
		/// </summary>
		public static Audio PlaySound( AudioClip clip, float volume = 1f, float speed = 1f, bool unique = false, bool loop = false, float? delay = null, Transform parent = null )
		{
			if( clip == null )
			{
				return null;
			}

			if( unique )
			{
				foreach( Audio sound in _sounds )
				{
					if( sound.source != null && sound.source.clip == clip )
					{
						sound.Setup( volume, speed, loop );
						return sound;
					}
				}
			}

			if( parent == null && Camera.main != null )
			{
				parent = Camera.main.transform;
			}

			GameObject go = new GameObject( "Audio:" + clip.name );
			if( parent != null )
			{
				go.transform.parent = parent;
				go.transform.localPosition = Vector3.zero;
			}

			Audio audio = go.AddComponent<Audio>();
			audio.source = go.AddComponent<AudioSource>();
			audio.source.clip = clip;
			audio.Setup( volume, speed, loop );
			if( delay.HasValue && delay.Value > 0f )
			{
				audio._delay = delay.Value;
			}
			else
			{
				audio.source.Play();
			}
			_sounds.Add( audio );
			return audio;
		}

		/// <summary>
		/// Stops every sound of the clip and removes its object.
		/// </summary>
		public static void AbortSound( AudioClip clip )
		{
			if( clip == null )
			{
				return;
			}
			foreach( Audio sound in _sounds.ToArray() )
			{
				if( sound.source != null && sound.source.clip == clip )
				{
					sound.source.Stop();
					Destroy( sound.gameObject );
				}
			}
		}

		private void Setup( float volume, float speed, bool loop )
		{
			source.volume = volume;
			source.pitch = speed;
			source.loop = loop;
		}

		private void Update()
		{
			if( _delay > 0f )
			{
				_delay -= Time.deltaTime;
				if( _delay <= 0f )
				{
					source.Play();
				}
				return;
			}
			if( source == null || !source.isPlaying )
			{
				Destroy( gameObject );
			}
		}

		private void OnDestroy()
		{
			_sounds.Remove( this );
		}
	}
}
