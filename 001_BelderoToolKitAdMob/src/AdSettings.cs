/*
 * Static ad configuration read from Unity Remote Settings, with PlayerPrefs as cache and fallback.
 * The static constructor runs on first access. It clears the stored last-show times, rolls the day
 * and hour counters, reads every value, counts this launch, and subscribes to
 * RemoteSettings.Updated so later updates re-read the values. AdvController reads these properties
 * to gate loading and showing. Because the read calls CheckInAppMode,
 * AdMobServiceLocator.Configure must run before anything touches this class.
 */
using UnityEngine;

namespace Beldero.ToolKit.AdMob
{
    public static class AdSettings
    {
        /// <summary>
        /// Both ad kinds need their own enable flag and AdsEnable, and in-app mode blocks them
        /// unless the matching opt-in is set. Example: with InAppMode true and
        /// OnRewardAdWhenInAppMode false, this is false even when _rewardEnable and AdsEnable are
        /// true.
        /// </summary>
        public static bool RewardEnable => (!InAppMode || OnRewardAdWhenInAppMode) && (_rewardEnable && AdsEnable);
        public static bool InstEnable
        {
            get => (!InAppMode || OnInterstitialAdWhenInAppMode) && (_instEnable && AdsEnable);
            // The setter changes only the stored flag; the getter still applies AdsEnable and the
            // in-app rules.
            internal set => _instEnable = value;
        }
        
        public static string AppId { get; internal set; }
        public static string RewardId { get; internal set; }
        public static string InstId { get; internal set; }

        public static bool ForChild { get; internal set; }
        public static string ForUnderAge { get; internal set; }

        public static int InstLimitHour { get; internal set; }
        public static int InstLimitDay { get; internal set; }

        public static string ContentRating { get; internal set; }
        public static bool AdsEnable { get; internal set; }

        public static int CountStarts { get; internal set; }
        public static int InterstitialAdDelay { get; internal set; }
        public static int RewardAdDelay { get; internal set; }

        public static int CountHoursOfFreeContent { get; internal set; }

        public static bool OnInterstitialAdWhenInAppMode { get; internal set; }
        public static bool OnRewardAdWhenInAppMode { get; internal set; }

        public static bool ShowAdIfCountryUnknown { get; internal set; }
        public static int MinutesToShowFirstAd { get; internal set; }
        
        public static bool InAppMode { get; internal set; }
        
        public static bool Reset { get; internal set; }
        public static bool UseDelayToRewardAd { get; internal set; }
        public static int TimeoutToReload { get; internal set; }
        public static bool EnableReloaders { get; internal set; }

        /// <summary>
        /// Fixed unit IDs used in place of the remote reward and interstitial IDs while test mode
        /// is on.
        /// </summary>
        private const string testRewardId = "ca-app-pub-3940256099942544/5224354917";
        private const string testInstId = "ca-app-pub-3940256099942544/1033173712";

        private static bool _rewardEnable;
        private static bool _instEnable;
        private static bool _isTest;

        /// <summary>
        /// Runs once per app run, on the first access of any member, so IncreaseCountStarts counts
        /// each launch once.
        /// </summary>
        static AdSettings()
        {
            // With these keys deleted, AdvController finds no last-show time and skips the
            // between-shows delay until the next show records one.
            ResetDelays();
            CheckDate();
            SetVariablesFromRemote();
            IncreaseCountStarts();
            // Each remote update goes through ResetSettings for the rest of the process.
            UnityEngine.RemoteSettings.Updated += ResetSettings;
        }

        /// <summary>
        /// Re-reads values and clears the delays, but neither rolls the date counters nor counts
        /// another start.
        /// </summary>
        internal static void ResetSettings()
        {
            ResetDelays();
            SetVariablesFromRemote();    
        }
        
        private static void IncreaseCountStarts()
        {
            // A missing key reads as 0, so the first launch stores 1.
            PlayerPrefs.SetInt("ad/CountOfStartGame", PlayerPrefs.GetInt("ad/CountOfStartGame") + 1);
        }

        private static void ResetDelays()
        {
            PlayerPrefs.DeleteKey("ad/SaveLastTimeInstShow");
            PlayerPrefs.DeleteKey("ad/LastTimeRewardShow");
        }

        /// <summary>
        /// Resets the daily and hourly show counters when the stored day or hour differs from now.
        /// The full date is stored alongside the day of month, so the same day number in another
        /// month is treated as a new day; counters saved before the date was stored go by the day
        /// alone.
        /// </summary>
        public static void CheckDate()
        {
            // Invariant culture keeps the stored yyyyMMdd string the same whatever the device
            // locale, so the comparison below is not affected by locale changes.
            var today = System.DateTime.Now.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            if (PlayerPrefs.GetInt("ad/ThisDay") != System.DateTime.Now.Day || (PlayerPrefs.HasKey("ad/ThisDate") && PlayerPrefs.GetString("ad/ThisDate") != today))
            {
                PlayerPrefs.SetInt("ad/ThisDay", System.DateTime.Now.Day);
                PlayerPrefs.SetString("ad/ThisDate", today);
                PlayerPrefs.SetInt("ad/ThisHour", System.DateTime.Now.Hour);
                PlayerPrefs.SetInt("ad/ShowsThisDay", 0);
                PlayerPrefs.SetInt("ad/ShowsThisHour", 0);
            }
            else if (PlayerPrefs.GetInt("ad/ThisHour") != System.DateTime.Now.Hour)
            {
                PlayerPrefs.SetInt("ad/ThisHour", System.DateTime.Now.Hour);
                PlayerPrefs.SetInt("ad/ShowsThisHour", 0);
            }
        }

        private static void SetVariablesFromRemote()
        {
            // Read first, and as resettable, so it always follows a present remote value. The
            // non-resettable reads below check it to decide whether to ignore their cached value.
            Reset = GetRemoteBool("rennovia_goo_ad_reset", "UnknownAdKey", false);
            
            // Test mode is the default when neither Remote Settings nor PlayerPrefs has the key.
            _isTest = GetRemoteBool("rennovia_goo_ad_testMode", "ad/IsTest", true);

            AppId = GetRemoteString("rennovia_goo_ad_androidAppID", "ad/AppId", "unknown");
            // In test mode the remote unit IDs are not read at all, so their cached PlayerPrefs
            // entries stay as they were.
            if (_isTest)
            {
                RewardId = testRewardId;
                InstId = testInstId;
            }
            else
            {
                RewardId = GetRemoteString("rennovia_goo_ad_androidRewardID", "ad/RewardId", "unknown");
                InstId = GetRemoteString("rennovia_goo_ad_androidInterstitialID", "ad/InstId", "unknown");
            }

            // Kept as a string because AdvController passes it unchanged as a request extra.
            ForUnderAge = GetRemoteString("rennovia_goo_ad_forUnderAge", "ad/ForUnderAge", "True");
            ContentRating = GetRemoteString("rennovia_goo_ad_contentRating", "ad/ContentRating", "G");
            
            CheckInAppMode();
            
            // 9999 applies only when neither source has the key.
            InstLimitHour = GetRemoteInt("rennovia_goo_ad_interstitialLimitHour", "ad/InstLimitHour", 9999);
            InstLimitDay = GetRemoteInt("rennovia_goo_ad_interstitialLimitDay", "ad/InstLimitDay", 9999);

            // Defaults to 0, and the launch count is never below 0, so an unset threshold never
            // holds ads back.
            CountStarts = GetRemoteInt("rennovia_goo_ad_countStart", "ad/CountOfStartToShowAd");

            InterstitialAdDelay = GetRemoteInt("rennovia_goo_ad_interstitialAdDelay", "ad/InterstitialAdDelay");
            RewardAdDelay = GetRemoteInt("rennovia_goo_ad_rewardAdDelay", "ad/RewardAdDelay");

            CountHoursOfFreeContent = GetRemoteInt("rennovia_goo_ad_countMinutesOfFreeContent", "ad/CountMinutesOfFreeContent");
            MinutesToShowFirstAd = GetRemoteInt("rennovia_goo_ad_minutesToShowFirstInterstitialAd", "ad/CountOfMinutesToStartFirstAd");

            // Seconds the reloader coroutines in AdvController wait between attempts; 30 when
            // unset.
            TimeoutToReload = GetRemoteInt("rennovia_goo_ad_timeoutToReload", "ad/TimeoutToReload", 30);

            // Non-resettable: once a value is in PlayerPrefs, later remote values are ignored
            // unless Reset is true. Example: a stored 1 keeps ads enabled after the remote key
            // turns false, until the remote reset flag is set.
            AdsEnable = GetRemoteBool("rennovia_goo_ad_adsEnable", "ad/AdsEnable", false, false);

            OnInterstitialAdWhenInAppMode = GetRemoteBool("rennovia_goo_ad_onInterstitialAdWhenInAppMode", "ad/OnInterstitialAdWhenInAppMode", true);
            OnRewardAdWhenInAppMode = GetRemoteBool("rennovia_goo_ad_onRewardAdWhenInAppMode", "ad/OnRewardAdWhenInAppMode", false);
            ForChild = GetRemoteBool("rennovia_goo_ad_forChild", "ad/ForChild", true);

            // Resettable with default false, so interstitials stay off unless a remote or cached
            // value turns them on. The reward flag below is non-resettable, like AdsEnable.
            _instEnable = GetRemoteBool("rennovia_goo_ad_interstitialEnable", "ad/InstEnable");
            _rewardEnable = GetRemoteBool("rennovia_goo_ad_rewardEnable", "ad/RewardEnable", false, false);

            ShowAdIfCountryUnknown = GetRemoteBool("rennovia_goo_ad_showAdIfCountryUnknown", "ad/ShowAdIfCountryUnknown");
            UseDelayToRewardAd = GetRemoteBool("rennovia_goo_ad_useDelayToReward", "ad/UseDelayToReward");
            EnableReloaders = GetRemoteBool("rennovia_goo_ad_enableReloaders", "ad/EnableReloader");
        }

        /// <summary>
        /// Turns on InAppMode when the user's country occurs in the remote list. Contains is a
        /// plain substring search on the raw string, so separators are not parsed. Nothing here
        /// sets InAppMode back to false.
        /// </summary>
        private static void CheckInAppMode()
        {
            // Non-resettable, so a list cached on an earlier run is used over new remote lists
            // unless Reset is true.
            var listOfCountriesToInApp = GetRemoteString("rennovia_goo_ad_listOfCountriesToInApp", "ad/ListOfCountriesToInApp", string.Empty, false);

            Debug.Log("[AD INAPP] " + listOfCountriesToInApp);
            
            // Reads AdMobServiceLocator.CountryAnalyzer, which throws if Configure has not run
            // yet.
            if (listOfCountriesToInApp.Contains(AdMobServiceLocator.CountryAnalyzer.UserCountry))
            {
                InAppMode = true;
            }
        }

        /// <summary>
        /// Resolves one value in order. A non-resettable key already in PlayerPrefs is returned as
        /// stored unless Reset is true. Otherwise a present Remote Settings value is taken and
        /// written back to PlayerPrefs. With no remote key, the cached value or defaultValue is
        /// returned.
        /// </summary>
        private static string GetRemoteString(string remoteName, string ppKey, string defaultValue, bool resettable = true)
        {
            if (PlayerPrefs.HasKey(ppKey) && !Reset && !resettable)
            {
                return PlayerPrefs.GetString(ppKey, defaultValue);
            }
            else
            {
                if (UnityEngine.RemoteSettings.HasKey(remoteName))
                {
                    var key = UnityEngine.RemoteSettings.GetString(remoteName);
                    PlayerPrefs.SetString(ppKey, key);

                    // Remote values are logged only in development builds.
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log($"{remoteName}    {key}");
                    }

                    return key;                    
                }
                else
                {                    
                    return PlayerPrefs.GetString(ppKey, defaultValue);
                }
            }
        }

        /// <summary>
        /// Same resolution order as GetRemoteString, for ints; defaultValue is 0 unless given.
        /// </summary>
        private static int GetRemoteInt(string remoteName, string ppKey, int defaultValue = 0, bool resettable = true)
        {
            if (PlayerPrefs.HasKey(ppKey) && !Reset && !resettable)
            {
                return PlayerPrefs.GetInt(ppKey, defaultValue);
            }
            else
            {
                if (UnityEngine.RemoteSettings.HasKey(remoteName))
                {
                    var key = UnityEngine.RemoteSettings.GetInt(remoteName);
                    PlayerPrefs.SetInt(ppKey, key);

                    if (Debug.isDebugBuild)
                    {
                        Debug.Log($"{remoteName}    {key}");
                    }
                    
                    return key;                    
                }
                else
                {
                    return PlayerPrefs.GetInt(ppKey, defaultValue);
                }
            }
        }

        /// <summary>
        /// Same resolution order, with the bool cached in PlayerPrefs as 1 or 0.
        /// </summary>
        private static bool GetRemoteBool(string remoteName, string ppKey, bool defaultValue = false, bool resettable = true)
        {
            var defaultValueInt = defaultValue ? 1 : 0;

            if (PlayerPrefs.HasKey(ppKey) && !Reset && !resettable)
            {
                // Any stored int other than 1 reads as false.
                return PlayerPrefs.GetInt(ppKey, defaultValueInt) == 1;
            }
            else
            {
                if (UnityEngine.RemoteSettings.HasKey(remoteName))
                {
                    var key = UnityEngine.RemoteSettings.GetBool(remoteName, defaultValue);
                    PlayerPrefs.SetInt(ppKey, key ? 1 : 0);

                    if (Debug.isDebugBuild)
                    {
                        Debug.Log($"{remoteName}    {key}");
                    }

                    return key;
                }
                else
                {
                    return PlayerPrefs.GetInt(ppKey, defaultValueInt) == 1;
                }
            }
        }
    }
}
