/*
 * Turns a sound name into an AudioClip. It tries sources in a fixed order: Resources under
 * "Sounds/", then a helper lookup, then an asset bundle named "sounds". The bundle is reused if it
 * is already loaded, or loaded from StreamingAssets/AssetBundles if not. An empty name, or a name
 * that no source can resolve, returns null.
 */
using UnityEngine;
using System;
using Beldero.Utils;


public static class AN_SoundLoader 
{

	
	public static AudioClip GetAudioclip(string _soundName)
	{
		AudioClip audioclip = Resources.Load("Sounds/" + _soundName) as AudioClip;
		
		if (_soundName == string.Empty)
		{
			return null;
		}

		if (audioclip == null)
		{
			AssetBundle audioBundle = null;
			// Scans every loaded bundle; if more than one is named "sounds", the last one found is
			// kept.
			foreach (AssetBundle item in UnityEngine.AssetBundle.GetAllLoadedAssetBundles())
			{
				if (item.name.Equals("sounds"))
				{
					audioBundle = item;
				}
			}
			if (audioBundle == null)
			{
				try
				{
					// Loading is tried only when no such bundle is loaded yet; an exception is
					// logged and leaves audioBundle null.
					audioBundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/AssetBundles/sounds");

				}
				catch (Exception e)
				{
					Console.WriteLine("PATH TO  SOUND BUNDLE" + Application.streamingAssetsPath + "/AssetBundles/sounds");
					Debug.Log ("PATH TO  SOUND BUNDLE" + Application.streamingAssetsPath + "/AssetBundles/sounds");
					Console.WriteLine(e);
				}
			}


			if (RZExtensions.GetSoundFromAssetBundle(_soundName)) {
				audioclip = RZExtensions.GetSoundFromAssetBundle (_soundName);
			} else if( audioBundle) {

				foreach(string itemName in audioBundle.GetAllAssetNames())
				{
					// Asset names are matched in lower case between a slash and a dot, so "Jump"
					// matches ".../jump.wav" but not ".../jump2.wav" or ".../bigjump.wav".
					if(("/"+itemName).Contains("/"+_soundName.ToLower()+"."))
					{
						audioclip = audioBundle.LoadAsset<AudioClip>(itemName);
						if(audioclip)
						{
							return audioclip;
						}
					}
				}
			} else {
				return null;
			}
	

			return audioclip;
		}
		else
		{
			return audioclip;
		}

	}
}
