/*
 * Decides at a scene transition whether to show one interstitial, then finishes in the same frame.
 * It checks global ad gating, in-app mode flags, whether an interstitial is loaded, and the
 * per-level flag in FFAdSettings.InterGames at the index stored by GetIndexOfGame. It then chooses
 * a case by the active scene name, the target loadScene and fanfaresDone. Each path calls
 * ShowInterstitialAd at most once and never waits for or requests a load.
 */
using Beldero.ToolKit.AdMob;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("TeamActions")]
    public class RN_ShowInterAds : FsmStateAction
    {
        public FsmString loadScene;
        public FsmBool fanfaresDone;
        public override void OnEnter()
        {
            // Any one of these stops the action: ads off, too few games played, start delay not
            // over, or premium. The log line reports the first three only.
            if (AdSettings.AdsEnable == false || FFAdSettings.IsGamesCountToShowAds() == false || AdvController.instance.DelayToStartAdIsOver() == false || FFAdSettings.IsPremium())
            {
                Debug.Log($"[AD IN] AdSettings.AdsEnable : {AdSettings.AdsEnable}, FFAdSettings.IsGamesCountToShowAds : {FFAdSettings.IsGamesCountToShowAds()}, AdvController.instance.DelayToStartAdIsOver : {AdvController.instance.DelayToStartAdIsOver()}");
                
                Finish();
                return;
            }

            string currentScene;

            Scene scene = SceneManager.GetActiveScene();
            currentScene = scene.name;
            // Queried before the mode checks, so it is logged even when a later check skips the
            // ad.
            var interIsLoaded = AdvController.instance.InterstitialAdIsLoaded();
            Debug.Log("[AD IN] interIsLoaded : "+interIsLoaded);
            // In in-app mode, interstitials need OnInterstitialAdWhenInAppMode.
            if (AdSettings.InAppMode && !AdSettings.OnInterstitialAdWhenInAppMode)
            {
                Debug.Log($"[AD IN] INTERSTITIAL DISABLED BECAUSE INAPPMODE :{AdSettings.InAppMode} AND OnInterstitialAdWhenInAppMode: {AdSettings.OnInterstitialAdWhenInAppMode}");
                Finish();
                return;
            }
            
            
            // Outside in-app mode, interstitials need InstEnable.
            if (AdSettings.InAppMode == false && !AdSettings.InstEnable)
            {
                Debug.Log($"[AD IN] INTERSTITIAL DISABLED BECAUSE INAPPMODE :{AdSettings.InAppMode} AND OnInterstitialAdWhenInAppMode: {AdSettings.InstEnable}");
                Finish();
                return;
            }

            // When no interstitial is loaded, nothing is shown and the action simply finishes.
            if (interIsLoaded)
            {
                Debug.Log("INTERSTITIAL IS LOAD: "+interIsLoaded);
                
                // InterGames holds one character per level, and '1' enables it. With "0101", index
                // 1 gives true, while index 4 is past the end and stays false.
                string games = FFAdSettings.InterGames;
                // Defaults to 0 when GetIndexOfGame has never stored an index.
                int siblingIndex = PlayerPrefs.GetInt("Total/GameSiblingIndex", 0);
                bool interEnabled = false;

                if (siblingIndex < games.Length)
                {
                    interEnabled = games[siblingIndex] == '1';
                }

                Debug.Log("[AD IN] Interstitial enabled for level at index " + PlayerPrefs.GetInt("Total/GameSiblingIndex") + ": " + interEnabled);
                
                Debug.Log($"[AD IN] Current scene name {currentScene} load scene value {loadScene.Value}");
                switch (currentScene)
                {
                    // From "StartStartScreen", only a move to "MAP" can show an ad, gated by
                    // ShowInterStartToMap alone. The per-level flag is not consulted here.
                    case "StartStartScreen":
                    {
                        if (loadScene.Value == "MAP")
                        {
                            Debug.Log("[AD IN] FFAdSettings.ShowInterStartToMap : " + FFAdSettings.ShowInterStartToMap);
                            if (FFAdSettings.ShowInterStartToMap)
                            {
                                AdvController.instance.ShowInterstitialAd();
                                Debug.Log("SHOW INTERSTITIAL ON MAP");
                            }
                        }

                        break;
                    }
                    // From "StartScreen", going to "START" uses ShowInterStartToMap. Any other
                    // target needs both ShowInterMapToGame and the per-level flag.
                    case "StartScreen":
                    {
                        if (loadScene.Value == "START")
                        {
                            Debug.Log("[AD IN] FFAdSettings.ShowInterStartToMap : " + FFAdSettings.ShowInterStartToMap);
                            if (FFAdSettings.ShowInterStartToMap)
                            {
                                AdvController.instance.ShowInterstitialAd();
                                Debug.Log("SHOW INTERSTITIAL ON START");
                            }
                        }
                        else
                        {
                            Debug.Log("[AD IN] FFAdSettings.ShowInterMapToGame : " + FFAdSettings.ShowInterMapToGame);
                            if (FFAdSettings.ShowInterMapToGame)
                            {
                                if (interEnabled)
                                {
                                    Debug.Log("SHOW INTERSTITIAL");
                                    AdvController.instance.ShowInterstitialAd();
                                }
                            }
                        }
                    
                        break;
                    }
                    // Any other scene requires the per-level flag. A "MAP" target counts as
                    // leaving the game, and any other target as reloading it. fanfaresDone false
                    // selects the interrupted variant of each setting.
                    default:
                    {
                        if (interEnabled == false)
                        {
                            break;
                        }
                        if (loadScene.Value == "MAP")
                        {

                            // These settings are strings parsed with bool.Parse. Only "True" or
                            // "False" are accepted, in any case and with surrounding whitespace;
                            // other text throws FormatException and null throws
                            // ArgumentNullException.
                            Debug.Log("[AD IN] FFAdSettings.InterruptedMinigameExitInterstitialEnabled : " + bool.Parse(FFAdSettings.InterruptedMinigameExitInterstitialEnabled));
                            if (fanfaresDone.Value == false)
                            {
                                if (bool.Parse(FFAdSettings.InterruptedMinigameExitInterstitialEnabled))
                                {
                                    AdvController.instance.ShowInterstitialAd();
                                    Debug.Log("SHOW INTERSTITIAL");
                                }

                            }
                            else
                            {
                                Debug.Log("[AD IN] FFAdSettings.MinigameExitInterstitialEnabled : " + bool.Parse(FFAdSettings.MinigameExitInterstitialEnabled));
                                if (bool.Parse(FFAdSettings.MinigameExitInterstitialEnabled))
                                {
                                    
                                    AdvController.instance.ShowInterstitialAd();
                                    Debug.Log("SHOW INTERSTITIAL AFTER MINIGAME EXIT");
                                }
                            }
                        }
                        else
                        {
                            if (fanfaresDone.Value == false)
                            {
                                Debug.Log("[AD IN] FFAdSettings.MinigameExitInterstitialEnabled : " + bool.Parse(FFAdSettings.InterruptedMinigameReloadInterstitialEnabled));
                                if (bool.Parse(FFAdSettings.InterruptedMinigameReloadInterstitialEnabled))
                                {
                                    AdvController.instance.ShowInterstitialAd();
                                }

                            }
                            else
                            {
                                Debug.Log("[AD IN] FFAdSettings.MinigameReloadInterstitialEnabled : " + bool.Parse(FFAdSettings.MinigameReloadInterstitialEnabled));
                                if (bool.Parse(FFAdSettings.MinigameReloadInterstitialEnabled))
                                {
                                    AdvController.instance.ShowInterstitialAd();
                                }
                            }
                        }

                        break;
                    }
                }
            }

            // Reached on every path that did not return early, whether or not an ad was shown.
            Finish();
        }
    }
}
