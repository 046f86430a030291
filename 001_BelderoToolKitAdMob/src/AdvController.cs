/*
 * Runs the Google Mobile Ads interstitial and rewarded video for the game. Awake initializes the
 * SDK when AdSettings.AppId is known; otherwise it polls for connectivity every 10 seconds and
 * retries. Only once the SDK is up are the two ad objects created, their events hooked, and a
 * first load attempted. Each load passes gate checks built on AdSettings and PlayerPrefs counters:
 * launches, minutes played, daily and hourly shows, and seconds since the last show. A refused
 * load is retried by a reloader coroutine or a delayed Invoke. SDK callbacks hand their work to
 * UnityDispatcher, which sends analytics, records show times, reloads and raises this class's
 * events.
 */
using System;
using System.Collections;
using Beldero.ToolKit.AdMob;
using GoogleMobileAds.Api;
using UnityEngine;

namespace Beldero.ToolKit.AdMob
{
    public class AdvController : AdControllerSingleton<AdvController>, IAdMobClient
    {
        /// <summary>
        /// Set to Loaded when an interstitial request is sent, not when it completes. Set back to
        /// NotLoaded on load failure or when the interstitial is shown. Reward ads never change it.
        /// </summary>
        public AdState State { get; private set; }

        public event EventHandler OnInterstitialAdClosed;
        public event EventHandler OnInterstitialAdOpened;
        public event EventHandler OnInterstitialAdLoaded;
        public event EventHandler OnInterstitialAdFailedToLoad;

        public event EventHandler OnRewardAdClosed;
        public event EventHandler OnRewardAdTakeReward;
        public event EventHandler OnRewardAdOpened;
        public event EventHandler OnRewardAdLoaded;
        public event EventHandler OnRewardAdFailedToLoad;
        public event EventHandler OnRewardAdStarted;

        private RewardBasedVideoAd _rewardVideo;
        private InterstitialAd _interstitialAd;

        /// <summary>
        /// True once MobileAds.Initialize has run. Until then both Init methods return early and no
        /// load request is sent.
        /// </summary>
        private bool _adsInited;
        /// <summary>
        /// Guards keep at most one reloader coroutine per ad type running; they are cleared on exit
        /// and in OnDisable.
        /// </summary>
        private bool _interstitialReloaderRunning;
        private bool _rewardReloaderRunning;

        private IAnalyticsSender _analyticsSender;
        private IInAppProductStatus _inAppProductStatus;
        private INeedLoadInterstitialAd _needLoadInterstitialAd;
        private INeedLoadRewardAd _needLoadRewardAd;

        /// <summary>
        /// Seconds between connectivity checks while the SDK is not initialized.
        /// </summary>
        private const float _delayToCheckInternetConnection = 10f;

        public void Awake()
        {
            InitAd();
        }

        private void InitAd()
        {
            // An unknown or empty AppId skips SDK setup. Dependencies are copied only in this
            // branch, and the load checks and handlers rely on them.
            if (AdSettings.AppId != "unknown" && !string.IsNullOrEmpty(AdSettings.AppId))
            {
                _analyticsSender = AdMobServiceLocator.AnalyticsSender;
                _inAppProductStatus = AdMobServiceLocator.InAppProductStatus;
                _needLoadInterstitialAd = AdMobServiceLocator.NeedLoadInterstitialAd;
                _needLoadRewardAd = AdMobServiceLocator.NeedLoadRewardAd;
                
                MobileAds.Initialize(AdSettings.AppId);
                _adsInited = true;
            }
            else
            {
                // Each retry calls InitAd again, which re-reads AdSettings.AppId. If it is still
                // unknown, a new poll starts and the old one ends.
                StartCoroutine(InitAdAfterOnInternetConnection());
            }
            // Called on every pass but they return early until _adsInited is true, so the pass
            // that initializes the SDK also creates the ad objects.
            InitRewardVideo();
            InitInterstitialAd();
        }

        private void Start()
        {
            var dispatcher = UnityDispatcher.instance;

            // Awake's first load may already have started a reloader; the running flags make these
            // starts return at once. Until the ad object exists, a reloader only waits in
            // TimeoutToReload steps.
            if (AdSettings.EnableReloaders)
            {
                StartCoroutine(LoadInterstitialAdAfterNeed());
                StartCoroutine(LoadRewardAdAfterNeed());
            }
            // Counts minutes played until the first-ad threshold is met.
            StartCoroutine(TimeCounter());
        }

        private void OnDisable()
        {
            // Coroutines stop with the object, so the reloaders may start again later.
            _interstitialReloaderRunning = false;
            _rewardReloaderRunning = false;
        }

        public bool InterstitialAdIsLoaded()
        {
            // False before the ad object exists, for example while the SDK waits for an AppId.
            return _interstitialAd?.IsLoaded() == true;
        }

        public bool RewardAdIsLoaded()
        {
            return _rewardVideo?.IsLoaded() == true;
        }

        private void InitInterstitialAd()
        {
            // Skipped when the SDK is not up or interstitials are disabled at this moment.
            // Otherwise the handlers are attached before the first load.
            if (!_adsInited || !AdSettings.InstEnable) return;
            _interstitialAd = new InterstitialAd(AdSettings.InstId);
            _interstitialAd.OnAdClosed += HandleInterstitialAdClosed;
            _interstitialAd.OnAdLoaded += HandleOnInterstitialAdLoaded;
            _interstitialAd.OnAdFailedToLoad += HandleOnInterstitialAdFailedToLoad;
            _interstitialAd.OnAdOpening += HandleOnInterstitialAdOpened;
            LoadInterstitialAd();
        }
        
        private void InitRewardVideo()
        {
            if (!_adsInited || !AdSettings.RewardEnable) return;
            _rewardVideo = RewardBasedVideoAd.Instance;
            _rewardVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            _rewardVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            _rewardVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            _rewardVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            _rewardVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            _rewardVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            LoadRewardVideo();
        }
        
        /// <summary>
        /// Sends a request only when the SDK is up, the device is online, and both the gate checks
        /// and the injected NeedLoad agree. Otherwise it retries through the reloader when
        /// reloaders are on, or calls itself again after RewardAdDelay + 1 seconds. Example: a
        /// RewardAdDelay of 0 retries every second.
        /// </summary>
        private void LoadRewardVideo()
        {
            if (_adsInited && IsHasInternetConnection() && 
                IsNeedLoadRewardAd() && _needLoadRewardAd.NeedLoad)
            {
                var request = CreateAdRequest();
                _rewardVideo.LoadAd(request, AdSettings.RewardId);
            }
            else if (AdSettings.EnableReloaders)
            {
                StartCoroutine(LoadRewardAdAfterNeed());
            }
            else
            {
                Invoke(nameof(LoadRewardVideo), AdSettings.RewardAdDelay + 1f);
            }
        }

        public void ShowRewardVideo()
        {
            if (RewardAdIsLoaded())
            {
                _rewardVideo.Show();
            }
        }

        private void LoadInterstitialAd()
        {
            // Unlike the reward path, a purchase reported by IInAppProductStatus blocks
            // interstitial loads.
            if (IsHasInternetConnection() && IsNeedLoadInterstitialAd() && !_inAppProductStatus.IsPurchased &&
                _adsInited && _needLoadInterstitialAd.NeedLoad)
            {
                State = AdState.Loaded;
                var request = CreateAdRequest();
                _interstitialAd.LoadAd(request);
            }
            else if (AdSettings.EnableReloaders)
            {
                StartCoroutine(LoadInterstitialAdAfterNeed());
            }
            else
            {
                Invoke(nameof(LoadInterstitialAd), AdSettings.InterstitialAdDelay + 1f);
            }
        }

        public void ShowInterstitialAd()
        {
            // Shows only a loaded ad, and never after a purchase; otherwise the call does nothing.
            // Show counts and the show time are recorded only when the SDK reports the ad closed.
            if (InterstitialAdIsLoaded() && !_inAppProductStatus.IsPurchased)
            {
                State = AdState.NotLoaded;
                _interstitialAd.Show();
            }
        }

        private static bool CheckCountOfMinutesToShowAd()
        {
            // PlayingTime holds minutes counted by TimeCounter and is kept across launches.
            return PlayerPrefs.GetInt("ad/PlayingTime") >= AdSettings.MinutesToShowFirstAd;
        }
        
        public bool DelayToStartAdIsOver()
        {
            // Both the launch-count threshold and the minutes-played threshold must be met.
            return CheckCountOfStartThreshold() && CheckCountOfMinutesToShowAd();
        }

        private bool IsNeedLoadInterstitialAd()
        {
            // Rolls the day and hour counters first, so the limits below compare against the
            // current period.
            AdSettings.CheckDate();

            if (!DelayToStartAdIsOver())
            {
                return false;
            }
            
            if (!AdSettings.InstEnable)
            {
                return false;
            }

            // Refuses at one below the limit. With InstLimitDay 5, loading stops once ShowsThisDay
            // reaches 4; the 9999 default stops at 9998.
            if (PlayerPrefs.GetInt("ad/ShowsThisDay") >= AdSettings.InstLimitDay - 1)
            {
                return false;
            }
            
            if (PlayerPrefs.GetInt("ad/ShowsThisHour") >= AdSettings.InstLimitHour - 1)
            {
                return false;
            }

            // Times are seconds since midnight; DelayIsOver wraps a negative difference across
            // midnight.
            if (PlayerPrefs.HasKey("ad/SaveLastTimeInstShow") && !DelayIsOver(GetNowTimeInSeconds(),
                    PlayerPrefs.GetInt("ad/SaveLastTimeInstShow"), (int) AdSettings.InterstitialAdDelay))
            {
                return false;
            }

            return true;
        }

        private static bool CheckCountOfStartThreshold()
        {
            // CountOfStartGame is incremented once per launch by AdSettings.
            return PlayerPrefs.GetInt("ad/CountOfStartGame") >= AdSettings.CountStarts;
        }

        private bool IsNeedLoadRewardAd()
        {
            if (!AdSettings.RewardEnable)
            {
                return false;
            }

            AdSettings.CheckDate();
            
            // The start delay holds rewards back only when UseDelayToRewardAd is set.
            if (!DelayToStartAdIsOver() && AdSettings.UseDelayToRewardAd)
            {
                return false;
            }

            // LastTimeRewardShow is written when a reward is granted, not when the ad closes.
            if (PlayerPrefs.HasKey("ad/LastTimeRewardShow") && !DelayIsOver(GetNowTimeInSeconds(),
                    PlayerPrefs.GetInt("ad/LastTimeRewardShow"), (int) AdSettings.RewardAdDelay))
            {
                return false;
            }

            return true;
        }

        private static bool DelayIsOver(int nowTime, int lastShowTime, int delay)
        {
            // Example: last show at 86340 (23:59:00) and now 60 (00:01:00) give -86280. Adding
            // 86400 gives 120, so a 90-second delay is over.
            var elapsed = nowTime - lastShowTime;
            if (elapsed < 0) elapsed += 86400;
            return elapsed >= delay;
        }

        private static bool IsHasInternetConnection()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        private static AdRequest CreateAdRequest()
        {
            if (AdSettings.ForChild)
            {
                return new AdRequest.Builder()
                    .TagForChildDirectedTreatment(true)
                    .AddExtra("tag_for_under_age_of_consent", AdSettings.ForUnderAge)
                    .AddExtra("max_ad_content_rating", AdSettings.ContentRating)
                    .Build();
            }

            return new AdRequest.Builder()
                .AddExtra("tag_for_under_age_of_consent", AdSettings.ForUnderAge)
                .AddExtra("max_ad_content_rating", AdSettings.ContentRating)
                .Build();
        }
        
        private static void IncreaseInterstitialAdShows()
        {
            PlayerPrefs.SetInt("ad/ShowsThisDay", PlayerPrefs.GetInt("ad/ShowsThisDay") + 1);
            PlayerPrefs.SetInt("ad/ShowsThisHour", PlayerPrefs.GetInt("ad/ShowsThisHour") + 1);
        }
        
        private static void SetLastShowTimeByKey(string key)
        {
            PlayerPrefs.SetInt(key, GetNowTimeInSeconds());
        }

        private static int GetNowTimeInSeconds()
        {
            // Seconds since local midnight, 0 to 86399. The date is dropped, which matches the
            // one-day wrap in DelayIsOver.
            return (int) new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second).TotalSeconds;
        }
        
        private static IEnumerator TimeCounter()
        {
            // Ends once the threshold holds. WaitForSeconds uses scaled time, so time spent with
            // Time.timeScale at 0 is not counted.
            while (!CheckCountOfMinutesToShowAd())
            {
                yield return new WaitForSeconds(60f);

                var currentTime = PlayerPrefs.GetInt("ad/PlayingTime", 0) + 1;
                
                PlayerPrefs.SetInt("ad/PlayingTime", currentTime);
            }
        }

        private IEnumerator LoadInterstitialAdAfterNeed()
        {
            // A second start while one is running ends at once.
            if (_interstitialReloaderRunning) yield break;
            _interstitialReloaderRunning = true;
            while (AdSettings.InstEnable)
            {
                // Waits before the first check, so even an early successful load is noticed only
                // after TimeoutToReload seconds.
                yield return new WaitForSeconds(AdSettings.TimeoutToReload);
                
                // The ad object is missing until the SDK initializes, so keep waiting.
                if (_interstitialAd == null) continue;
                if (!_interstitialAd.IsLoaded())
                {
                    LoadInterstitialAd();
                }
                else
                {
                    // Stops once an ad is loaded or InstEnable turns false. A later close calls
                    // LoadInterstitialAd, which can start a new reloader.
                    break;
                }
            }
            _interstitialReloaderRunning = false;
        }
        
        private IEnumerator LoadRewardAdAfterNeed()
        {
            if (_rewardReloaderRunning) yield break;
            _rewardReloaderRunning = true;
            while (AdSettings.RewardEnable)
            {
                yield return new WaitForSeconds(AdSettings.TimeoutToReload);

                if (_rewardVideo == null) continue;
                if (!_rewardVideo.IsLoaded())
                {
                    LoadRewardVideo();
                }
                else
                {
                    break;
                }
            }
            _rewardReloaderRunning = false;
        }

        private IEnumerator InitAdAfterOnInternetConnection()
        {
            // Ends after handing off to InitAd at the first moment a connection is seen; InitAd
            // decides whether the SDK can start.
            while (!_adsInited)
            {
                yield return new WaitForSeconds(_delayToCheckInternetConnection);
                
                if (IsHasInternetConnection())
                {
                    InitAd();
                    yield break;
                }
            }
        }
        
        #region EventHelpers

        private Action GetInvokeEventAction(EventHandler eventHandler)
        {
            // Captures the event's delegate as it is when the handler runs, so subscribers added
            // between then and the dispatch are not called.
            return () => { eventHandler?.Invoke(this, EventArgs.Empty); };
        }
        
        #endregion
        
        #region Interstitial

        private void HandleInterstitialAdClosed(object sender, EventArgs e)
        {
            // The SDK callback does no work directly; each step is passed to
            // UnityDispatcher.Dispatch. The show time is listed before LoadInterstitialAd, so the
            // reload's delay check measures from this show. The show counters are listed after the
            // reload.
            UnityDispatcher.Dispatch(
                () => _analyticsSender.SendPackage("InterstitialAd", "AdClosed"),
                () => SetLastShowTimeByKey("ad/SaveLastTimeInstShow"),
                LoadInterstitialAd,
                IncreaseInterstitialAdShows,
                GetInvokeEventAction(OnInterstitialAdClosed));
        }

        private void HandleOnInterstitialAdLoaded(object sender, EventArgs args)
        {
            UnityDispatcher.Dispatch(
                () => _analyticsSender.SendPackage("InterstitialAd", "AdLoaded"),
                GetInvokeEventAction(OnInterstitialAdLoaded));
        }

        private void HandleOnInterstitialAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            UnityDispatcher.Dispatch(
                () => State = AdState.NotLoaded,
                () => _analyticsSender.SendPackage("InterstitialAd", "AdFailedToLoad"),
                GetInvokeEventAction(OnInterstitialAdFailedToLoad));
        }

        private void HandleOnInterstitialAdOpened(object sender, EventArgs args)
        {
            UnityDispatcher.Dispatch(
                () => _analyticsSender.SendPackage("InterstitialAd", "AdOpened"),
                GetInvokeEventAction(OnInterstitialAdOpened));
        }
        
        #endregion
        
        #region Video

        private void HandleRewardBasedVideoClosed(object sender, EventArgs e)
        {
            // Closing a reward ad triggers a reload without recording a show time.
            UnityDispatcher.Dispatch(
                () => _analyticsSender.SendPackage("RewardBasedVideo", "AdClosed"),
                LoadRewardVideo,
                GetInvokeEventAction(OnRewardAdClosed));
        }

        private void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            UnityDispatcher.Dispatch(
                () => _analyticsSender.SendPackage("RewardBasedVideo", "AdLoaded"),
                GetInvokeEventAction(OnRewardAdLoaded));
        }

        private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            UnityDispatcher.Dispatch(
                () => _analyticsSender.SendPackage("RewardBasedVideo", "AdFailedToLoad"),
                GetInvokeEventAction(OnRewardAdFailedToLoad));
        }

        private void HandleRewardBasedVideoOpened(object sender, EventArgs args)
        {
            UnityDispatcher.Dispatch(
                () => _analyticsSender.SendPackage("RewardBasedVideo", "AdOpened"),
                GetInvokeEventAction(OnRewardAdOpened));
        }
        
        private void HandleRewardBasedVideoStarted(object sender, EventArgs args)
        {
            UnityDispatcher.Dispatch(
                () => _analyticsSender.SendPackage("RewardBasedVideo", "AdStarted"),
                GetInvokeEventAction(OnRewardAdStarted));
        }

        private void HandleRewardBasedVideoRewarded(object sender, Reward e)
        {
            // Granting a reward stamps LastTimeRewardShow before reloading, so RewardAdDelay
            // counts from this reward.
            UnityDispatcher.Dispatch(
                () => _analyticsSender.SendPackage("RewardBasedVideo", "AdRewarded"),
                () => SetLastShowTimeByKey("ad/LastTimeRewardShow"),
                LoadRewardVideo,
                GetInvokeEventAction(OnRewardAdTakeReward));
        }

        #endregion
    }
}
