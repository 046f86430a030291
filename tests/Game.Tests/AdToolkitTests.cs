/*
 * Drives the ad toolkit end to end through the engine host. Each test calls Boot to reset the
 * scene, write the remote settings and start the toolkit. It then advances frames or seconds and
 * checks the ad client, the PlayerPrefs counters and the recorded analytics events. The tests
 * share global state, such as the controller singleton, PlayerPrefs, Analytics.events and
 * MobileAds.AppId, so Boot clears the singleton and resets first. Ad callbacks are checked only
 * after more frames run, because the tests expect them on later frames and not inside the show
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldero.ToolKit.AdMob;
using Beldero.ToolKit.AdMob.Examples;
using GoogleMobileAds.Api;
using RENNOVIA.Services.Monetisation;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Xunit;
using static Host;

public class AdToolkitTests
{
    /// <summary>
    /// A remote settings fragment with an app ID and with ads, interstitials and rewarded ads
    /// switched on; it has no surrounding braces, so tests append more keys after a comma, as in
    /// Enabled + ", \"rennovia_goo_ad_countStart\": 5".
    /// </summary>
    internal const string Enabled = "\"rennovia_goo_ad_androidAppID\": \"ca-app-pub-1~2\", \"rennovia_goo_ad_adsEnable\": true, " +
                                   "\"rennovia_goo_ad_interstitialEnable\": true, \"rennovia_goo_ad_rewardEnable\": true";

    /// <summary>Resets the engine, writes the remote settings file, and boots the toolkit as the game does: RN_InitAds
    /// configures it with the game's adapters 2 s after its Start, then the ad client is made.</summary>
    internal static IAdMobClient Boot(string remote, Action prefs = null)
    {
        // The controller is destroyed before Reset, so the instance returned at the end belongs to
        // this boot and not to an earlier test.
        AdControllerSingleton<AdvController>.DestroyInstance();
        Reset();
        Remote(remote);
        // Runs after the settings are written but before RN_InitAds exists, so any PlayerPrefs
        // seeded here are already in place when the toolkit starts.
        prefs?.Invoke();
        new GameObject("RN_InitAds").AddComponent<RN_InitAds>();
        // 2.1 s covers the 2 s delay from the summary, with a margin.
        EngineHost.RunSeconds(2.1f);
        AdSettings.InAppMode = false;
        RemoteSettings.ForceUpdate();
        return AdControllerSingleton<AdvController>.instance;
    }

    [Fact]
    public void ClientStartsTheSdkWithTheGamesAdaptersAndLoadsBothAds()
    {
        var ads = Boot(Enabled);
        // Checks that the adapters registered during boot are the game's own types.
        Assert.IsType<AdInAppProductStatus>(AdMobServiceLocator.InAppProductStatus);
        Assert.IsType<AdRewardedNeedLoad>(AdMobServiceLocator.NeedLoadRewardAd);
        // Loading finishes on later frames, so ten frames run before the load state is checked.
        EngineHost.RunFrames(10);
        Assert.Equal("ca-app-pub-1~2", MobileAds.AppId);
        Assert.True(ads.InterstitialAdIsLoaded());
        Assert.True(ads.RewardAdIsLoaded());
    }

    [Fact]
    public void ClientWithoutAppIdRetriesUntilTheRemoteSettingsHoldOne()
    {
        // This fragment has no androidAppID key, so even after 25 s the app ID is still null and
        // nothing has loaded.
        var ads = Boot("\"rennovia_goo_ad_adsEnable\": true, \"rennovia_goo_ad_interstitialEnable\": true");
        EngineHost.RunSeconds(25);
        Assert.Null(MobileAds.AppId);
        Assert.False(ads.InterstitialAdIsLoaded());

        // Once the full settings are written, the app ID is set and the interstitial loads within
        // 10.5 s.
        Remote(Enabled);
        EngineHost.RunSeconds(10.5f);
        Assert.Equal("ca-app-pub-1~2", MobileAds.AppId);
        Assert.True(ads.InterstitialAdIsLoaded());
    }

    [Fact]
    public void InterstitialShowsAndRaisesItsEventsOnTheMainThread()
    {
        var ads = Boot(Enabled);
        var events = new List<string>();
        ads.OnInterstitialAdOpened += (s, e) => events.Add("opened");
        // The day counter is read inside the handler, and the expected entry is "closed 1", which
        // shows the show is counted before Closed is raised.
        ads.OnInterstitialAdClosed += (s, e) => events.Add("closed " + PlayerPrefs.GetInt("ad/ShowsThisDay"));
        EngineHost.RunFrames(10);

        ads.ShowInterstitialAd();
        // Just after the call, the ad is no longer loaded and no event has arrived yet.
        Assert.False(ads.InterstitialAdIsLoaded());
        Assert.Empty(events);
        EngineHost.RunFrames(10);

        Assert.Equal(new[] { "opened", "closed 1" }, events);
        Assert.Equal(1, PlayerPrefs.GetInt("ad/ShowsThisHour"));
        Assert.True(PlayerPrefs.HasKey("ad/SaveLastTimeInstShow"));
        // A fresh interstitial is loaded again after the close.
        Assert.True(ads.InterstitialAdIsLoaded());
    }

    [Fact]
    public void AFailingHandlerOfTheClosedAdCountsTheShowOnce()
    {
        var ads = Boot(Enabled);
        // A throwing Closed handler must neither stop nor repeat the counting, so ShowsThisDay
        // ends at exactly 1.
        ads.OnInterstitialAdClosed += (s, e) => throw new InvalidOperationException("handler failed");
        EngineHost.RunFrames(10);
        ads.ShowInterstitialAd();
        EngineHost.RunFrames(10);
        Assert.Equal(1, PlayerPrefs.GetInt("ad/ShowsThisDay"));
    }

    [Fact]
    public void InterstitialIsNotShownOnceAProductIsBought()
    {
        if (Launch.Again(this, nameof(InterstitialIsNotShownOnceAProductIsBought))) return;
        var ads = Boot(Enabled);
        var opened = false;
        ads.OnInterstitialAdOpened += (s, e) => opened = true;
        new GameObject("IAPController").AddComponent<IAPController>();
        EngineHost.RunFrames(10);
        // testPaid makes the purchase succeed, and the listener below records the ok flag from
        // mg_iapActionComplete.
        StandardPurchasingModule.testPaid = true;
        var bought = false;
        Messenger.AddListener<IAPAction, string, bool, string>("mg_iapActionComplete", (a, p, ok, e) => bought = ok);
        Messenger.Broadcast("mg_iapAction", IAPAction.Purchase, "noads");
        EngineHost.RunFrames(5);
        Assert.True(bought);
        ads.ShowInterstitialAd();
        EngineHost.RunFrames(10);
        // After the purchase, showing opens nothing and the loaded interstitial stays loaded.
        Assert.False(opened);
        Assert.True(ads.InterstitialAdIsLoaded());
    }

    [Fact]
    public void InterstitialLoadingWaitsForTheLimits()
    {
        // Fewer starts than asked for, then the day's shows used up, then the delay since the last show.
        var ads = Boot(Enabled + ", \"rennovia_goo_ad_countStart\": 5");
        EngineHost.RunFrames(10);
        Assert.False(ads.InterstitialAdIsLoaded());

        // Today's day and hour are seeded next to the stored show count; with 2 shows counted and
        // a limit of 3, the test expects no load.
        ads = Boot(Enabled + ", \"rennovia_goo_ad_interstitialLimitDay\": 3", () =>
        {
            PlayerPrefs.SetInt("ad/ThisDay", DateTime.Now.Day);
            PlayerPrefs.SetInt("ad/ThisHour", DateTime.Now.Hour);
            PlayerPrefs.SetInt("ad/ShowsThisDay", 2);
        });
        EngineHost.RunFrames(10);
        Assert.False(ads.InterstitialAdIsLoaded());

        // With a 3600 s delay, one show goes through, but 20 frames later no new ad has loaded.
        ads = Boot(Enabled + ", \"rennovia_goo_ad_interstitialAdDelay\": 3600");
        EngineHost.RunFrames(10);
        ads.ShowInterstitialAd();
        EngineHost.RunFrames(20);
        Assert.False(ads.InterstitialAdIsLoaded());
        Assert.Equal(1, PlayerPrefs.GetInt("ad/ShowsThisDay"));
    }

    [Fact]
    public void ReloadersWaitingForTheFirstAdLoadItOnce()
    {
        // Reloaders run every 10 s and the first ad waits 1 minute; after 75 s the ad is loaded
        // and AdLoaded was sent exactly once.
        var ads = Boot(Enabled + ", \"rennovia_goo_ad_enableReloaders\": true, \"rennovia_goo_ad_timeoutToReload\": 10, " +
            "\"rennovia_goo_ad_minutesToShowFirstInterstitialAd\": 1");
        EngineHost.RunSeconds(75);
        Assert.True(ads.InterstitialAdIsLoaded());
        Assert.Single(Analytics.events, e => e.name == "app_goo_InterstitialAd_AdLoaded");
    }

    [Fact]
    public void RewardedVideoRewardsThenLoadsTheNextOne()
    {
        var ads = Boot(Enabled);
        var events = new List<string>();
        ads.OnRewardAdStarted += (s, e) => events.Add("started");
        ads.OnRewardAdTakeReward += (s, e) => events.Add("reward");
        ads.OnRewardAdClosed += (s, e) => events.Add("closed");
        EngineHost.RunFrames(10);

        // The three reward events arrive in order within 8 frames, and the next ad is checked only
        // after 10 more frames.
        ads.ShowRewardVideo();
        EngineHost.RunFrames(8);
        Assert.Equal(new[] { "started", "reward", "closed" }, events);
        Assert.True(PlayerPrefs.HasKey("ad/LastTimeRewardShow"));
        EngineHost.RunFrames(10);
        Assert.True(ads.RewardAdIsLoaded());
    }

    [Fact]
    public void PlayingTimeAndStartsGateTheFirstAd()
    {
        // The seeded start count of 1 meets countStart 1, which leaves playing time as the only
        // gate.
        var ads = Boot(Enabled + ", \"rennovia_goo_ad_minutesToShowFirstInterstitialAd\": 2, \"rennovia_goo_ad_countStart\": 1",
            () => PlayerPrefs.SetInt("ad/CountOfStartGame", 1));
        // PlayingTime counts whole minutes: 61 s gives 1, below the 2 required, and 121 s gives 2,
        // which ends the delay.
        EngineHost.RunSeconds(61);
        Assert.Equal(1, PlayerPrefs.GetInt("ad/PlayingTime"));
        Assert.False(ads.DelayToStartAdIsOver());
        EngineHost.RunSeconds(60);
        Assert.Equal(2, PlayerPrefs.GetInt("ad/PlayingTime"));
        Assert.True(ads.DelayToStartAdIsOver());
        // A further minute leaves PlayingTime at 2, so counting stops once the delay is over.
        EngineHost.RunSeconds(60);
        Assert.Equal(2, PlayerPrefs.GetInt("ad/PlayingTime"));
    }

    [Fact]
    public void ExampleComponentsShowAnInterstitialOnEnable()
    {
        var ads = Boot(Enabled);
        var shows = 0;
        ads.OnInterstitialAdOpened += (s, e) => shows++;
        EngineHost.RunFrames(10);

        // ShowAdOnEnable shows an interstitial when it is added.
        var onEnable = new GameObject("onEnable").AddComponent<ShowAdOnEnable>();
        EngineHost.RunFrames(10);
        Assert.Equal(1, shows);

        // ShowAdAfterNumber does not show on its first enable; after a disable and re-enable it
        // shows, which brings the count to 2.
        var afterNumber = new GameObject("afterNumber").AddComponent<ShowAdAfterNumber>();
        EngineHost.RunFrames(10);
        Assert.Equal(1, shows);
        afterNumber.gameObject.SetActive(false);
        afterNumber.gameObject.SetActive(true);
        EngineHost.RunFrames(10);
        Assert.Equal(2, shows);
    }

    [Fact]
    public void GlobalSingletonIsFoundCreatedAndReleased()
    {
        // Calls EngineHost.Reset directly without Boot, so no ad toolkit is running.
        EngineHost.Reset();
        // Reading instance with none in the scene creates one under a parent named
        // _autoGlobal_Singleton.
        var created = UnityDispatcher.instance;
        Assert.Equal("_autoGlobal_Singleton", created.transform.parent.name);

        // A second component is gone by the next frame and instance stays the first; the == null
        // check relies on Unity's equality for destroyed objects.
        var second = new GameObject("second").AddComponent<UnityDispatcher>();
        EngineHost.RunFrame();
        Assert.True(second == null);
        Assert.Same(created, UnityDispatcher.instance);

        // After Release and one frame, the old object is destroyed; a newly added component then
        // becomes instance at once, with no frame needed.
        UnityDispatcher.Release();
        EngineHost.RunFrame();
        Assert.True(created == null);

        var placed = new GameObject("placed").AddComponent<UnityDispatcher>();
        Assert.Same(placed, UnityDispatcher.instance);
    }

    [Fact]
    public void AdEventsReachTheGamesAnalyticsByAdTypeThenState()
    {
        var ads = Boot(Enabled);
        EngineHost.RunFrames(10);
        ads.ShowInterstitialAd();
        EngineHost.RunFrames(10);
        ads.ShowRewardVideo();
        EngineHost.RunFrames(10);
        // Loaded events are checked on their own with Sent and left out of the ordered list; every
        // other app_ event must match this order, named app_goo_ plus the ad type and then the
        // state.
        Assert.True(Sent("app_goo_InterstitialAd_AdLoaded"));
        Assert.Equal(new[] { "InterstitialAd_AdOpened", "InterstitialAd_AdClosed", "RewardBasedVideo_AdOpened", "RewardBasedVideo_AdStarted", "RewardBasedVideo_AdRewarded",
            "RewardBasedVideo_AdClosed" }.Select(n => "app_goo_" + n), Analytics.events.Select(e => e.name).Where(n => n.StartsWith("app_") && !n.EndsWith("Loaded")));
    }
}
