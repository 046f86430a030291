/*
 * PlayMaker action that loads a localized AudioClip from the global sound bundle into the clip
 * variable. The path is built from the current language code and the requested sound name.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
  public class Total_GetSoundFromBandle : FsmStateAction
  {
		public FsmString soundName;
		[ObjectType(typeof(AudioClip))]
		public FsmObject clip;

		public override void OnEnter()
		{
			// Uses the bundle that Total_LoadSoundBandle stores. If it is missing, the action
			// finishes with no clip.
			AssetBundle b = FsmVariables.GlobalVariables.GetFsmObject("Total/AssetBandleSound").Value as AssetBundle;
			if (b == null)
			{
				Finish();
				return;
			}

			string[] assetNamesInBundle = b.GetAllAssetNames();
			if (assetNamesInBundle == null || assetNamesInBundle.Length == 0)
			{
				Debug.LogError("Bandle is empty");
				Finish();
				return;
			}

			// With language "en" and soundName "Hello" the path is
			// "assets/resources/sounds/en/hello.wav"; only the sound name is lower-cased, and the
			// language code is used as given.
			string soundPath = "assets/resources/sounds/" + I2.Loc.LocalizationManager.CurrentLanguageCode + "/" + soundName.Value.ToLower() + ".wav";

			// Bundle asset names are lower-case full paths, so a match needs this exact string.
			if (assetNamesInBundle.Contains(soundPath))
			{

				Debug.Log("Try to play: " + soundPath);
				clip.Value = b.LoadAsset<AudioClip>(soundPath);
			}
			else
			{
				Debug.Log("No clip: " + soundPath);
				// clip is not cleared here, so it keeps whatever it held before this entry.
				Finish();
			}
			if (clip.Value == null)
			{
				Debug.Log(clip);
				Finish();
				return;
			}
			Finish();
		}
  }
}
