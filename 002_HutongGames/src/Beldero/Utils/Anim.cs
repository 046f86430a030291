// The maker's animation player: plays a clip of the object's legacy Animation at a speed and wrap mode, with an
// optional sound played on the AudioController while it runs.
using UnityEngine;

namespace Beldero.Utils
{
	/// <summary>
	/// What Anim started: its sound, if any.
	/// </summary>
	public class AnimBasic
	{
		public readonly AudioSource sound;

		public AnimBasic( AudioSource sound )
		{
			this.sound = sound;
		}
	}

	public static class Anim
	{
		/// <summary>
		/// Plays clipName on go's Animation (from its start when rewind is set); sound, when given, plays at
		/// soundVolume and loops with loopSound. Null when the object has no such clip.
		/// </summary>
		public static AnimBasic PlayWithSound( GameObject go, string clipName, float speed, bool rewind, WrapMode wrapMode, float soundVolume, AudioClip sound, bool loopSound )
		{
			Animation animation = go != null ? go.GetComponent<Animation>() : null;
			AnimationState state = animation != null ? animation[clipName] : null;
			if( state == null )
			{
				Debug.LogWarning( "Anim: no clip " + clipName + " on " + ( go != null ? go.name : "null" ) );
				return null;
			}

			state.speed = speed;
			state.wrapMode = wrapMode;
			if( rewind )
			{
				state.time = 0f;
			}
			animation.Play( clipName );

			AudioSource source = null;
			if( sound != null )
			{
				source = AudioController.Instance.Play( sound, soundVolume, Mathf.Abs( speed ), loopSound );
			}
			return new AnimBasic( source );
		}
	}
}
