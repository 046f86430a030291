/*
 * Decides whether ads may show and sends OnAdsEnable or OnAdsDisable to the state machine. A
 * purchase of any listed product always wins and disables ads. Otherwise, in-app mode with an
 * enabled ad format enables them, and failing that the wrong-country check chooses between enable
 * and disable. Both checks read the static AdSettings and FFAdSettings values and share the same
 * ad-format clause.
 */
using Beldero.ToolKit.AdMob;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions._GAMES_SCTIPTS.V.V.V
{
    [ActionCategory("V.V.V")]
    public class CheckAdsEnableForIap : FsmStateAction
    {
        InAppProducts products;

        public FsmEvent OnAdsEnable;
        public FsmEvent OnAdsDisable;

        /// <summary>
        /// Product ids checked through InAppProducts; owning any one of them counts as purchased.
        /// </summary>
        private string[] iaps = new string[]
        {
            "alllevels",
            "level1",
            "level2",
            "level3",
            "level4",
            "level5",
            "noads"
        };

        private bool IsPurchased
        {
            get {
                foreach (string item in iaps)
                {
                    if (products.GetUnlock(item))
                        return true;
                }
                return false;
            }
        }

        public override void OnEnter()
        {
            products = InAppProducts.instance;

            // Checked first, so a buyer never reaches the ad-enabling branches below.
            if(IsPurchased) 
            {
                if (OnAdsDisable != null)
                {
                    Fsm.Event(OnAdsDisable);
                }
                Finish();
                return;

            }
            // If OnAdsEnable is unset, a true in-app check sends nothing here and control falls
            // through to the country check.
            if (CheckForInApp() && OnAdsEnable != null)
            {
                Fsm.Event(OnAdsEnable);
                Finish();
                return;
            }
            if (CheckForWrongCountry())
            {
                if (OnAdsEnable != null)
                {
                    Fsm.Event(OnAdsEnable);
                    Finish();
                    return;
                }
            }
            else
            {
                if(OnAdsDisable != null) 
                {
                    Fsm.Event(OnAdsDisable);
                }
            }
            Finish();
        }

        private static bool CheckForWrongCountry()
        {
            // Since && binds tighter than ||, the inner clause holds when reward ads are on for
            // in-app mode with RewardGames containing "1", or when interstitials are on with
            // InterGames containing "1".
            return (AdSettings.AdsEnable && FFAdSettings.IsWrongCountry() && 
                    !AdSettings.ShowAdIfCountryUnknown && 
                    (
                        AdSettings.OnRewardAdWhenInAppMode && FFAdSettings.RewardGames.Contains("1")
                        || AdSettings.InstEnable && FFAdSettings.InterGames.Contains("1"))
                    );
        }

        private static bool CheckForInApp()
        {
            return (AdSettings.AdsEnable && AdSettings.InAppMode &&
                    (
                        AdSettings.OnRewardAdWhenInAppMode && FFAdSettings.RewardGames.Contains("1")
                        || AdSettings.InstEnable && FFAdSettings.InterGames.Contains("1"))
                    );
        }
    }
}
