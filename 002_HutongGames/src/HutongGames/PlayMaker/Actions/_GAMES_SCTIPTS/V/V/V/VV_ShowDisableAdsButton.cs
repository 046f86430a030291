/*
 * Decides once, in Awake, whether this object stays active. It is shown only when ads are enabled,
 * the game count or the AdvController start delay allows ads, in-app mode is off, and the country
 * is either known or AdSettings.ShowAdIfCountryUnknown is set. Every other case deactivates it.
 */
using Beldero.ToolKit.AdMob;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions._GAMES_SCTIPTS.V.V.V
{
    public class VV_ShowDisableAdsButton : MonoBehaviour
    {
        private void Awake()
        {
            if (AdSettings.AdsEnable)
            {
                // Either condition suffices. IsGamesCountToShowAds is checked first, so
                // DelayToStartAdIsOver is not called when it is true.
                if (FFAdSettings.IsGamesCountToShowAds() ||
                    AdControllerSingleton<AdvController>.instance.DelayToStartAdIsOver())
                {
                    if (!AdSettings.InAppMode)
                    {
                        if (FFAdSettings.IsWrongCountry() && !AdSettings.ShowAdIfCountryUnknown)
                        {
                            gameObject.SetActive(false);
                        }
                        else
                        {
                            gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
