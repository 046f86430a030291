/*
 * Holds the string keys under which ad settings and ad counters are stored locally or fetched from
 * remote configuration. Most local keys have a remote partner with the same meaning. ThisHour,
 * ThisDay, ShowsThisHour, ShowsThisDay, LastTimeInstShow, LastTimeRewardShow, CountOfStartGame and
 * PlayingTime have none, and RemoteReset has no local partner. The key text is what gets stored
 * and looked up, so editing any value here disconnects the code from values already saved or
 * configured under the old text.
 */
using UnityEngine;

namespace Beldero.ToolKit.AdMob
{
    /// <summary>
    /// Local settings keys use the "ad/" prefix; remote configuration keys below use the
    /// "rennovia_goo_ad_" prefix.
    /// </summary>
    internal static class AdKeys
    {
        public const string AppId  = "ad/AppId";
        public const string RewardId  = "ad/RewardId";
        public const string InstId  = "ad/InstId";
        public const string IsTest  = "ad/IsTest";
        
        /// <summary>
        /// The child and under-age flags and the content rating are kept as a group, each with a
        /// matching remote key further down.
        /// </summary>
        public const string ForChild  = "ad/ForChild";
        public const string ForUnderAge  = "ad/ForUnderAge";
        public const string ContentRating  = "ad/ContentRating";
        
        /// <summary>
        /// Interstitial limits per hour and per day, paired with the ShowsThisHour and ShowsThisDay
        /// counters and the ThisHour and ThisDay markers below.
        /// </summary>
        public const string InstLimitHour = "ad/InstLimitHour";
        public const string InstLimitDay  = "ad/InstLimitDay";
        
        public const string AdsEnable = "ad/AdsEnable";
        public const string InstEnable = "ad/InstEnable";
        public const string RewardEnable = "ad/RewardEnable";
        
        
        public const string CountOfStartToShowAd = "ad/CountOfStartToShowAd";
        public const string ThisHour = "ad/ThisHour";
        public const string ThisDay = "ad/ThisDay";
        public const string ShowsThisHour = "ad/ShowsThisHour";
        public const string ShowsThisDay = "ad/ShowsThisDay";

        public const string InterstitialAdDelay = "ad/InterstitialAdDelay";
        public const string RewardAdDelay = "ad/RewardAdDelay";

        public const string CountMinutesOfFreeContent = "ad/CountMinutesOfFreeContent";

        public const string OnInterstitialAdWhenInAppMode = "ad/OnInterstitialAdWhenInAppMode";
        public const string OnRewardAdWhenInAppMode  = "ad/OnRewardAdWhenInAppMode";

        public const string ListOfCountriesToInApp = "ad/ListOfCountriesToInApp";
        public const string ShowAdIfCountryUnknown = "ad/ShowAdIfCountryUnknown";

        public const string CountOfMinutesToStartFirstAd = "ad/CountOfMinutesToStartFirstAd";

        public const string UseDelayToReward   = "ad/UseDelayToReward";
        public const string TimeoutToReload   = "ad/TimeoutToReload";
        /// <summary>
        /// The stored text is "ad/EnableReloader", singular, while the constant name is plural;
        /// code must use the constant rather than retyping the text.
        /// </summary>
        public const string EnableReloaders   = "ad/EnableReloader";

        /// <summary>
        /// The stored text includes "Save" although the constant name does not, so only this
        /// constant reaches the saved value.
        /// </summary>
        public const string LastTimeInstShow   = "ad/SaveLastTimeInstShow";
        public const string LastTimeRewardShow   = "ad/LastTimeRewardShow";
        public const string CountOfStartGame   = "ad/CountOfStartGame";
        public const string PlayingTime = "ad/PlayingTime";
        
        /// <summary>
        /// The remote ID keys for app, reward and interstitial all contain "android" in their text.
        /// </summary>
        public const string RemoteAppId  = "rennovia_goo_ad_androidAppID"; 
        public const string RemoteRewardId  = "rennovia_goo_ad_androidRewardID"; 
        public const string RemoteInstId  = "rennovia_goo_ad_androidInterstitialID"; 
        public const string RemoteIsTest  = "rennovia_goo_ad_testMode";
        
        public const string RemoteForChild  = "rennovia_goo_ad_forChild";
        public const string RemoteForUnderAge  = "rennovia_goo_ad_forUnderAge";
        public const string RemoteContentRating  = "rennovia_goo_ad_contentRating";
        
        public const string RemoteInstLimitHour = "rennovia_goo_ad_interstitialLimitHour"; 
        public const string RemoteInstLimitDay = "rennovia_goo_ad_interstitialLimitDay"; 
        
        public const string RemoteAdsEnable = "rennovia_goo_ad_adsEnable";
        public const string RemoteInstEnable = "rennovia_goo_ad_interstitialEnable";
        public const string RemoteRewardEnable = "rennovia_goo_ad_rewardEnable";
         
        public const string RemoteCountOfStartToShowAd  = "rennovia_goo_ad_countStart"; 

        public const string RemoteInterstitialAdDelay = "rennovia_goo_ad_interstitialAdDelay";
        public const string RemoteRewardAdDelay = "rennovia_goo_ad_rewardAdDelay";
        
        public const string RemoteCountMinutesOfFreeContent = "rennovia_goo_ad_countMinutesOfFreeContent";

        public const string RemoteOnInterstitialAdWhenInAppMode = "rennovia_goo_ad_onInterstitialAdWhenInAppMode";
        public const string RemoteListOfCountriesToInApp = "rennovia_goo_ad_listOfCountriesToInApp";
        public const string RemoteShowAdIfCountryUnknown = "rennovia_goo_ad_showAdIfCountryUnknown";
        
        public const string RemoteCountOfMinutesToStartFirstAd = "rennovia_goo_ad_minutesToShowFirstInterstitialAd";

        /// <summary>
        /// The name lacks the Remote prefix, but the text carries the remote prefix and pairs with
        /// the local OnRewardAdWhenInAppMode key.
        /// </summary>
        public const string RewardOnRewardAdWhenInAppMode  = "rennovia_goo_ad_onRewardAdWhenInAppMode";
        
        /// <summary>
        /// Has no local "ad/" counterpart, unlike the other remote keys.
        /// </summary>
        public const string RemoteReset = "rennovia_goo_ad_reset";
        
        public const string RemoteUseDelayToReward  = "rennovia_goo_ad_useDelayToReward";
        public const string RemoteTimeoutToReload  = "rennovia_goo_ad_timeoutToReload";
        public const string RemoteEnableReloaders  = "rennovia_goo_ad_enableReloaders";
    }
}
