// The maker's scenario helper for FSM actions: plays a clip through Beldero.Utils.Audio (its own object under the
// main camera) and hands back that sound.
using Beldero.Utils;
using UnityEngine;

public static class ScenarioUtils
{
	public static Audio PlaySound(AudioClip clip, float volume, float speed, bool unique = false, bool loop = false)
	{
		return Audio.PlaySound(clip, volume, speed, unique, loop);
	}
}
