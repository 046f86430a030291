/*
 * PlayMaker action that decides whether the start screen shows the IAP banner, using counters kept
 * in PlayerPrefs. Outside in-app mode it sends dontShowBunner, and when another GUI is on the
 * scene it sends enotherGUIRender. Other scenes feed the counter chosen by "showIAPFromMode".
 * "StartScreen" then checks that counter against its threshold, resets it and sends showBunner
 * when the threshold is met. Every other path ends with dontShowBunner.
 */
using UnityEngine;
using Beldero.ToolKit.AdMob;

namespace HutongGames.PlayMaker.Actions
{
  public class IAPBannerShowController : FsmStateAction
  {
	public FsmFloat playingTime;
    public FsmString Scene;
	public FsmEvent showBunner;
	public FsmEvent dontShowBunner;
	public FsmBool enotherGUIOnScene;
	public FsmEvent enotherGUIRender;
    public override void OnEnter()
    {
		if (!AdSettings.InAppMode)
		{
			if (dontShowBunner != null) Fsm.Event(dontShowBunner);
			Finish();
			return;
		}
		if(enotherGUIOnScene.Value)
		{
			if (enotherGUIRender != null)Fsm.Event(enotherGUIRender);
			Finish();
			return;
		}
		// Non-start scenes only record progress: mode 1 adds the seconds played, mode 2 counts
		// games played, mode 3 appends the scene name.
		if (!Scene.Value.Contains("Start"))
		{
			switch (PlayerPrefs.GetInt("showIAPFromMode", 0))
			{
				case 1:
					PlayerPrefs.SetFloat("curPlayingTime", PlayerPrefs.GetFloat("curPlayingTime", 0) + playingTime.Value);
					break;
				case 2:
			    	PlayerPrefs.SetInt("curPlayingGameCount", PlayerPrefs.GetInt("curPlayingGameCount", 0)+1);
					break;
				case 3:
					PlayerPrefs.SetString("gamesAlreadyPlayed", PlayerPrefs.GetString("gamesAlreadyPlayed", string.Empty) + Scene.Value);
					break;
				default:
					break;
			}
		}
		else
		{
			// A scene whose name contains "Start" but is not exactly "StartScreen", or any start
			// scene when the mode is 0, skips the check and falls through to dontShowBunner.
			if(PlayerPrefs.GetInt("showIAPFromMode", 0)!=0&&Scene.Value.Equals("StartScreen"))
			{
				Debug.Log(PlayerPrefs.GetInt("showIAPFromMode", 0)+" playyyus");
				
				switch (PlayerPrefs.GetInt("showIAPFromMode", 0))
				{
					case 1:
						string playingTImeIAP="playingTime";
						// The first banner uses the "playingTime" limit, and every banner after it
						// uses "playingTimeLoop".
						if(PlayerPrefs.GetInt("firstShowIAPBanner", 0)!=0)
						{
							playingTImeIAP="playingTimeLoop";
						}

						// The limit is in minutes and the counter in seconds: a limit of 2 needs
						// 120 accumulated seconds, and an unset limit defaults to 999, which is
						// 59940 seconds.
						if (PlayerPrefs.GetFloat(playingTImeIAP,999)* 60 <= PlayerPrefs.GetFloat("curPlayingTime", 0))
						{
							PlayerPrefs.SetFloat("curPlayingTime", 0);
							PlayerPrefs.SetInt("firstShowIAPBanner", 1);
							// Finish runs whether or not showBunner is set, because it sits
							// outside the if.
							if (showBunner != null) Fsm.Event(showBunner);Finish();
						return;
						}
						break;
					case 2:
						// Modes 2 and 3 clear the time counter too, so seconds recorded under mode
						// 1 do not carry over into a later switch back to it.
						PlayerPrefs.SetFloat("curPlayingTime", 0);
						if (PlayerPrefs.GetInt("playingGameCountShowIAPBanner",999)  <= PlayerPrefs.GetInt("curPlayingGameCount", 0))
						{
							PlayerPrefs.SetInt("curPlayingGameCount", 0);
							if (showBunner != null) Fsm.Event(showBunner);Finish();
						return;
						}
						break;
					case 3:
						PlayerPrefs.SetFloat("curPlayingTime", 0);
						string gp = PlayerPrefs.GetString("gamesAlreadyPlayed", string.Empty);
						// Scene names are appended with no separator, so this is a substring test;
						// repeats build up until all three names are present and the string is
						// cleared.
						if (gp.Contains("Testo") && gp.Contains("Pomyvka") && gp.Contains("MainScene"))
						{
							PlayerPrefs.SetString("gamesAlreadyPlayed", string.Empty);
							Debug.Log("showBunner: 3games");
							if (showBunner != null) Fsm.Event(showBunner);
							Finish();
							return;
						}
						break;
				}
			}
		}
				
        // Reached whenever no banner was shown.
        if (dontShowBunner != null) Fsm.Event(dontShowBunner);
        Finish();
    }
}
}
