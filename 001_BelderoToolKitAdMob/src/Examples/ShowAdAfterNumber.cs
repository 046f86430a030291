/*
 * Skips the interstitial on the component's first enable. On each later enable, while InstEnable
 * holds, it asks the AdvController singleton to show one.
 */
using UnityEngine;

namespace Beldero.ToolKit.AdMob.Examples
{
    public class ShowAdAfterNumber : MonoBehaviour
    {
        private bool firstTime = true;

        private void OnEnable()
        {
            if (AdSettings.InstEnable && !firstTime)
            {
                AdControllerSingleton<AdvController>.instance.ShowInterstitialAd();
            }
            else if (firstTime)
            {
                // Cleared on the first enable whatever InstEnable is.
                firstTime = false;
            }
        }
    }
}
