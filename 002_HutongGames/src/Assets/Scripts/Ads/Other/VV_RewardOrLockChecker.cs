/*
 * At Awake, and only when ads are enabled, this decides whether each entry in Levels shows a
 * Reward status or None. The decision uses AdSettings and FFAdSettings flags, owned products, and
 * the per-level reward history kept in PlayerPrefs. SwitchLevelStatus runs only when no product in
 * iaps is unlocked and NeedEnableReward passes. OnlyInterstitial is checked afterwards and can
 * reset every level to None, overriding any Reward set just before. Per level,
 * "Total/RewardedGames" holds one digit per index, and "Total/RewardedTime{i}" holds the time from
 * which the repeat delay is measured. GetIndexOfGame reads Levels through the singleton instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HutongGames.PlayMaker.Actions;
using JetBrains.Annotations;
using UnityEngine;
using Assets.Scripts.Other;
using Level = HutongGames.PlayMaker.Actions.Level;

namespace Assets.Scripts.Ads.Other
{
    public class VV_RewardOrLockChecker : GlobalSingletonBehaviour<VV_RewardOrLockChecker>
    {
        /// <summary>
        /// Assigned only inside the ads-enabled branch of Awake. IsPurchased reads it, so it must
        /// run after that assignment.
        /// </summary>
        private InAppProducts products;

        /// <summary>
        /// The 15 is only an initial capacity. The list position of each level is the index used
        /// into the reward strings and the PlayerPrefs keys.
        /// </summary>
        public List<VV_Level> Levels = new List<VV_Level>(15);

        /// <summary>
        /// Product ids checked by IsPurchased. Owning any one of them skips the reward switching.
        /// </summary>
        [SerializeField] private string[] iaps = {
            "alllevels",
            "level1",
            "level2",
            "level3",
            "level4",
            "level5",
            "noads"
        };

        /// <summary>
        /// Returns true at the first unlocked id and false when none is unlocked, including when
        /// the array is empty.
        /// </summary>
        private bool IsPurchased
        {
            get
            {
                foreach (var iap in iaps)
                {
                    if (products.GetUnlock(iap))
                        return true;
                }

                return false;
            }
        }

        [UsedImplicitly]
        private void Awake()
        {
            // With ads disabled nothing here runs, and every level keeps the status it already
            // had.
            if (Beldero.ToolKit.AdMob.AdSettings.AdsEnable)
            {
                products = InAppProducts.instance;

                if (IsPurchased == false && NeedEnableReward())
                {
                    SwitchLevelStatus();
                }

                // Runs after SwitchLevelStatus, so when it holds it replaces every Reward just
                // assigned with None.
                if (OnlyInterstitial())
                {
                    Levels.ForEach(NoRewardNoIap);
                }
            }
        }

        private static bool NoInapNoAds()
        {
            return Beldero.ToolKit.AdMob.AdSettings.InAppMode == false && Beldero.ToolKit.AdMob.AdSettings.AdsEnable == false;
        }
        /// <summary>
        /// After the first two checks RewardEnable is known to be false. The result is then true
        /// only when InAppMode is false and either InstEnable is set or the country is not flagged
        /// wrong with OnRewardAdWhenInAppMode off. With InAppMode true every later branch fails, so
        /// it returns false.
        /// </summary>
        private static bool OnlyInterstitial()
        {
            if (Beldero.ToolKit.AdMob.AdSettings.AdsEnable == false)
            {
                return false;
            }

            if (Beldero.ToolKit.AdMob.AdSettings.RewardEnable)
            {
                return false;
            }

            if (!FFAdSettings.IsWrongCountry() && !Beldero.ToolKit.AdMob.AdSettings.InAppMode && !Beldero.ToolKit.AdMob.AdSettings.OnRewardAdWhenInAppMode)
            {
                return true;
            }

            if (!Beldero.ToolKit.AdMob.AdSettings.InAppMode && !Beldero.ToolKit.AdMob.AdSettings.RewardEnable && !Beldero.ToolKit.AdMob.AdSettings.InstEnable)
            {
                return false;
            }

            if (!Beldero.ToolKit.AdMob.AdSettings.InAppMode && !Beldero.ToolKit.AdMob.AdSettings.RewardEnable && Beldero.ToolKit.AdMob.AdSettings.InstEnable)
            {
                return true;
            }

            if (Beldero.ToolKit.AdMob.AdSettings.AdsEnable && !Beldero.ToolKit.AdMob.AdSettings.InAppMode && !Beldero.ToolKit.AdMob.AdSettings.RewardEnable && Beldero.ToolKit.AdMob.AdSettings.ShowAdIfCountryUnknown)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The checks run in order and the first match decides. Ads off gives false, and the in-app
        /// reward case gives true. A wrong country with ShowAdIfCountryUnknown gives true. No
        /// in-app mode, no reward and no interstitial gives false. A wrong country with neither
        /// ShowAdIfCountryUnknown nor OnRewardAdWhenInAppMode gives false. Otherwise the result is
        /// true only when InAppMode is false and RewardEnable is true; for example InAppMode false,
        /// RewardEnable true and a known country give true.
        /// </summary>
        private static bool NeedEnableReward()
        {
            // Building this log string calls CheckDelayIsOver, so AdvController.instance must
            // already exist at Awake.
            Debug.Log("[AD RW] Check variables for Reward : AdsEnable = " + Beldero.ToolKit.AdMob.AdSettings.AdsEnable + ", Delay to Start Ad Is Over :" + CheckDelayIsOver());
            Debug.Log("[AD RW] InAppMode : " + Beldero.ToolKit.AdMob.AdSettings.InAppMode + "RewardEnabled : " + Beldero.ToolKit.AdMob.AdSettings.RewardEnable);
            if (Beldero.ToolKit.AdMob.AdSettings.AdsEnable == false)
                return false;
            if (CheckForIapWithReward())
            {
                LogCheckForIapWithRewardVariables();
                return true;
            }
            
            if (FFAdSettings.IsWrongCountry() && Beldero.ToolKit.AdMob.AdSettings.ShowAdIfCountryUnknown)
            {
                return true;
            }

            if (!Beldero.ToolKit.AdMob.AdSettings.InAppMode && Beldero.ToolKit.AdMob.AdSettings.RewardEnable == false && !Beldero.ToolKit.AdMob.AdSettings.InstEnable)
                return false;
            if (FFAdSettings.IsWrongCountry() && !Beldero.ToolKit.AdMob.AdSettings.ShowAdIfCountryUnknown && !Beldero.ToolKit.AdMob.AdSettings.OnRewardAdWhenInAppMode)
            {
                return false;
            }
            return Beldero.ToolKit.AdMob.AdSettings.InAppMode == false && Beldero.ToolKit.AdMob.AdSettings.RewardEnable;
        }

        /// <summary>
        /// True when either the start delay has passed or the games-played threshold has been
        /// reached.
        /// </summary>
        private static bool CheckDelayIsOver()
        {
            return Beldero.ToolKit.AdMob.AdvController.instance.DelayToStartAdIsOver() || FFAdSettings.IsGamesCountToShowAds();
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is two alternatives. One is in-app mode with
        /// reward ads allowed and ads enabled. The other is a wrong country with
        /// ShowAdIfCountryUnknown off and OnRewardAdWhenInAppMode on.
        /// </summary>
        private static bool CheckForIapWithReward()
        {
            return Beldero.ToolKit.AdMob.AdSettings.InAppMode && Beldero.ToolKit.AdMob.AdSettings.OnRewardAdWhenInAppMode && Beldero.ToolKit.AdMob.AdSettings.AdsEnable ||
                   FFAdSettings.IsWrongCountry() && !Beldero.ToolKit.AdMob.AdSettings.ShowAdIfCountryUnknown && Beldero.ToolKit.AdMob.AdSettings.OnRewardAdWhenInAppMode;
        }

        private static void LogCheckForIapWithRewardVariables()
        {
            Debug.Log($"[AD RW] AdSettings.InAppMode : {Beldero.ToolKit.AdMob.AdSettings.InAppMode},AdSettings.OnRewardAdWhenInAppMode : {Beldero.ToolKit.AdMob.AdSettings.OnRewardAdWhenInAppMode}, FFAdSettings.IsWrongCountry : {FFAdSettings.IsWrongCountry()}, AdSettings.ShowAdIfCountryUnknown : {Beldero.ToolKit.AdMob.AdSettings.ShowAdIfCountryUnknown}, AdSettings.OnRewardAdWhenInAppMode : {Beldero.ToolKit.AdMob.AdSettings.OnRewardAdWhenInAppMode}");
        }

        /// <summary>
        /// Appends values with no separator, so {1,0,1} becomes "101". This matches the
        /// one-character-per-level layout that RZ_CheckRewardIco indexes.
        /// </summary>
        private static void IntArrayToString(IEnumerable<int> rewardedGames, StringBuilder sb)
        {
            foreach (var g in rewardedGames)
            {
                sb.Append(g.ToString());
            }
        }

        private static void CreateParticles()
        {
        }

        /// <summary>
        /// When "Total/RewardedGames" is missing, an 18-zero default is used, meaning no level has
        /// been rewarded yet.
        /// </summary>
        private void SwitchLevelStatus()
        {
            var rewardGames = FFAdSettings.RewardGames.ParseInts();
            var rewardedGames = PlayerPrefs.GetString("Total/RewardedGames", "000000000000000000").ParseInts();
            // Bounding by the shortest of the three sequences keeps every index valid. Levels past
            // that bound keep their current status.
            for (int i = 0; i < Math.Min(Math.Min(rewardedGames.Length, Levels.Count), rewardGames.Length); i++)
            {
                // A level not marked 1 in RewardGames is reset to None only in non-in-app reward
                // mode. Otherwise its status is left unchanged.
                if (rewardGames[i] != 1)
                {
                    if (Beldero.ToolKit.AdMob.AdSettings.InAppMode == false && Beldero.ToolKit.AdMob.AdSettings.RewardEnable)
                    {
                        NoRewardNoIap(Levels[i]);
                    }
                    continue;
                }

                // A level never rewarded gets Reward once the start delay or the games threshold
                // allows ads, and None before that.
                if (rewardedGames[i] == 0)
                {
                    if (CheckDelayIsOver() == false)
                    {
                        NoRewardNoIap(Levels[i]);
                    }
                    else
                    {
                        Reward(Levels[i]);
                    }
                }
                else
                {
                    // A level flagged as rewarded but with no stored time is treated the same as
                    // one never rewarded.
                    if (PlayerPrefs.HasKey("Total/RewardedTime" + i) == false)
                    {
                        if (CheckDelayIsOver() == false)
                        {
                            NoRewardNoIap(Levels[i]);
                        }
                        else
                        {
                            Reward(Levels[i]);
                        }
                    }
                    else
                    {
                        // Once the repeat time has passed, the flag is cleared and the whole digit
                        // string is saved again before the level is re-evaluated. The next run
                        // then sees the level as not rewarded.
                        if (CheckRepeatRewardTime(i))
                        {
                            rewardedGames[i] = 0;
                            StringBuilder sb = new StringBuilder();
                            IntArrayToString(rewardedGames, sb);
                            PlayerPrefs.SetString("Total/RewardedGames", sb.ToString());

                            if (CheckDelayIsOver() == false)
                            {
                                NoRewardNoIap(Levels[i]);
                            }
                            else
                            {
                                Reward(Levels[i]);
                            }

                        }
                        else
                        {
                            // While the repeat time is still running, the level stays None.
                            CreateParticles();
                            NoRewardNoIap(Levels[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// DateTime.Parse uses the current culture and throws if the stored text is not a date. The
        /// key must exist, which the caller checks first.
        /// </summary>
        private static bool CheckRepeatRewardTime(int index)
        {
            DateTime time = DateTime.Parse(PlayerPrefs.GetString("Total/RewardedTime" + index));
            // Elapsed time is taken in minutes and compared directly with CountHoursOfFreeContent.
            // A time stored 90 minutes ago against a setting of 60 gives 90 >= 60, which is true.
            float min = (float)(DateTime.Now - time).TotalMinutes;
            float lowerLimit = Beldero.ToolKit.AdMob.AdSettings.CountHoursOfFreeContent;
            return min >= lowerLimit;
        }

        private static void NoRewardNoIap(VV_Level level) => level.LevelStatus = Level.LevelStatus.None;

        private static void Reward(VV_Level level) => level.LevelStatus = Level.LevelStatus.Reward;
    }
}
