/*
 * Shows or hides the "reward" and "lock" icons of one level button. It uses "Total/RewardGames"
 * and "Total/RewardedGames" in PlayerPrefs, each holding one character per level, plus that
 * level's stored reward time. When the games threshold or the mode condition fails, the icons are
 * left as they are. While the repeat time is still running, a copy of the fanfares object is
 * placed under the button's "MASK" child and both icons are hidden.
 */
using Beldero.ToolKit.AdMob;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("TeamActions")]
    public class RZ_CheckRewardIco : FsmStateAction
    {
        public FsmGameObject game;
        public FsmInt index;
        public FsmGameObject fanfares;

        public override void OnEnter()
        {
            // The string must have a character at index.Value for the check below.
            string games = PlayerPrefs.GetString("Total/RewardGames");
            if (FFAdSettings.IsGamesCountToShowAds())
            {
                // && binds tighter than ||, giving three alternatives. One is not in-app mode.
                // Another is in-app mode with FFAdSettings.OnRewardAdWhenInAppMode equal to 1. The
                // third is a wrong country with ShowAdIfCountryUnknown and that same flag at 1.
                if (AdSettings.InAppMode == false || AdSettings.InAppMode == true && FFAdSettings.OnRewardAdWhenInAppMode == 1 ||
                    FFAdSettings.IsWrongCountry() && AdSettings.ShowAdIfCountryUnknown && FFAdSettings.OnRewardAdWhenInAppMode == 1)
                {
                    if (games[index.Value] == '1')
                    {
                        // Kept as a char array so the one entry can be changed in place and
                        // written back as a string.
                        char[] rewardedGames = PlayerPrefs.GetString("Total/RewardedGames").ToCharArray();
                        if (rewardedGames[index.Value] == '0')
                        {
                            Reward();
                        }
                        else
                        {
                            if (PlayerPrefs.HasKey("Total/RewardedTime" + index.Value) == false)
                            {
                                Reward();
                            }
                            else
                            {
                                // Once the repeat time has passed, the level's flag is reset to
                                // '0' and saved, and the reward icon is shown again.
                                if (CheckRepeatRewardTime())
                                {
                                    rewardedGames[index.Value] = '0';
                                    PlayerPrefs.SetString("Total/RewardedGames", new string(rewardedGames));
                                    Reward();
                                }
                                else
                                {
                                    CreateParticles();
                                    NoRewardNoIap();
                                }
                            }
                        }
                    }
                
                }
            
            }

            Finish();
        }

        private void CreateParticles()
        {
            // The copy gets the template's name back, replacing the "(Clone)" suffix Instantiate
            // adds. It sits at local (0, 2, 0) under "MASK", with X and Y scaled to 72 and its own
            // Z scale kept.
            GameObject particleCopy = Object.Instantiate(fanfares.Value);
            // Setting parent keeps world position, so the localPosition assignment below is what
            // places it.
            particleCopy.transform.parent = game.Value.GetChildByName("MASK").transform;
            particleCopy.transform.localPosition = new Vector3(0, 2, 0);
            particleCopy.name = fanfares.Value.name;
            particleCopy.transform.localScale = new Vector3(72, 72, particleCopy.transform.localScale.z);
        }

        /// <summary>
        /// Hides both icons and leaves the button with neither.
        /// </summary>
        void NoRewardNoIap()
        {
            if (game.Value.GetChildByName("reward"))
            {
                game.Value.GetChildByName("reward").SetActive(false);
            }

            if (game.Value.GetChildByName("lock"))
            {
                game.Value.GetChildByName("lock").SetActive(false);
            }
        }

        /// <summary>
        /// Shows the reward icon and hides the lock. Each child is looked up again on every access.
        /// </summary>
        void Reward()
        {
            if (game.Value.GetChildByName("reward"))
            {
                game.Value.GetChildByName("reward").SetActive(true);
            }

            if (game.Value.GetChildByName("lock"))
            {
                game.Value.GetChildByName("lock").SetActive(false);
            }

        }
        /// <summary>
        /// Elapsed minutes since the stored time are compared directly with
        /// CountHoursOfFreeContent. A value stored 30 minutes ago against 60 gives false.
        /// DateTime.Parse throws if the stored text is not a date.
        /// </summary>
        bool CheckRepeatRewardTime()
        {
            System.DateTime time = System.DateTime.Parse(PlayerPrefs.GetString("Total/RewardedTime" + index.Value));

            float min = (float)(System.DateTime.Now - time).TotalMinutes;

            float lowerLimit = AdSettings.CountHoursOfFreeContent;

            if (min >= lowerLimit)
            {
                return true;
            }

            return false;
        }
    }
}
