/*
 * Starts a license check on Awake and keeps its object alive across scene loads. An unlicensed
 * result tracks an event with the error and quits the app; Licensed and Unknown results do nothing
 * more. Focus changes drive a premium check: losing focus while not premium arms a flag, and
 * regaining focus once premium removes cross-promotion icons and broadcasts the NBO restart.
 * SetTestPremiumCheckOnResume forces the same restart at once through the test premium flag.
 */
using UnityEngine;
using Beldero.ToolKit;
using Beldero.ToolKit.AdMob;
using HutongGames.PlayMaker;
using RENNOVIA.Services.CrossPromotion;

public class ES_InitNBO : MonoBehaviour
{
	/// <summary>
	/// Set only on focus loss while not premium, and cleared once the restart has fired, so the
	/// restart runs at most once per armed pause.
	/// </summary>
	bool checkForPremiumOnResume = false;

	void Awake()
	{
		LicenseChecker.Initialize(AppSettings.instance.appInfo.googlePublicKey, (obj, args) =>
			{
			switch (args.Result)
			{
			case LicenseChecker.CheckResult.Unknown:
				return;
			case LicenseChecker.CheckResult.Licensed:
				break;
			case LicenseChecker.CheckResult.NotLicensed:

				GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(new RennoviaAnalyticsKey("lvl", "error").ToString(), args.Error);
				Application.Quit();
				return;
			}
		});

		DontDestroyOnLoad(gameObject);

	}


	public void SetTestPremiumCheckOnResume()
	{
		FFAdSettings.TestIsPremium = true;
		GlobalSingletonBehaviour<CrossManager>.instance.RemoveAllActiveIcons();
		PlayMakerFSM.BroadcastEvent("Total/NBORestart");
	}



	void OnApplicationFocus(bool hasFocus)
	{
		if (hasFocus == false)
		{
			if (FFAdSettings.IsPremium() == false)
			{
				checkForPremiumOnResume = true;
			}
		}
		else
		{
			if (checkForPremiumOnResume == true && FFAdSettings.IsPremium() == true)
			{
				checkForPremiumOnResume = false;
				GlobalSingletonBehaviour<CrossManager>.instance.RemoveAllActiveIcons();
                Debug.Log("[NBO] Broadcast Event for restart NBO");
				PlayMakerFSM.BroadcastEvent("Total/NBORestart");
			}

		}
	}
}
