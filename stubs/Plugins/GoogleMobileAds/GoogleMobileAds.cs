// Stand-in for the Google Mobile Ads SDK (the old API that AdvController calls): loads succeed a few frames later unless
// Application.internetReachability says there is no network, Show raises the SDK's events in order a frame or more apart,
// and nothing is displayed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>The App ID the SDK was started with; null until Initialize.</summary>
        public static string AppId { get; private set; }

        static MobileAds()
        {
            EngineHost.Resetting += () => AppId = null;
        }

        public static void Initialize(string appId)
        {
            AppId = appId;
            Debug.Log("MobileAds.Initialize " + appId);
        }

        internal const int LoadFrames = 3;

        /// <summary>Fails before Initialize, for an unknown ad unit and without network.</summary>
        internal static void Load(string unitId, Action loaded, Action failed)
        {
            EngineHost.After(LoadFrames, () =>
            {
                if (AppId == null || string.IsNullOrEmpty(unitId) || unitId == "unknown" || Application.internetReachability == NetworkReachability.NotReachable) failed();
                else loaded();
            });
        }

        /// <summary>Raises each event one frame after the one before it.</summary>
        internal static void Raise(params Action[] events)
        {
            for (var i = 0; i < events.Length; i++) EngineHost.After(i + 1, events[i]);
        }
    }

    // No ad server here reads a request's targeting, so the builder keeps none of it.
    public class AdRequest
    {
        public class Builder
        {
            public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment) { return this; }
            public Builder AddExtra(string key, string value) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class Reward : EventArgs { }

    /// <summary>Stand-in only: what both ad kinds share (loading and the load events).</summary>
    public abstract class FullScreenAd
    {
        protected bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        protected void Load(string adUnitId)
        {
            MobileAds.Load(adUnitId,
                () => { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); },
                () => OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs()));
        }

        public bool IsLoaded() { return loaded; }
    }

    public class InterstitialAd : FullScreenAd
    {
        private readonly string adUnitId;

        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) { Load(adUnitId); }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            MobileAds.Raise(
                () => OnAdOpening?.Invoke(this, EventArgs.Empty),
                () => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }

    public class RewardBasedVideoAd : FullScreenAd
    {
        private static RewardBasedVideoAd instance;

        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        static RewardBasedVideoAd()
        {
            EngineHost.Resetting += () => instance = null;
        }

        public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }

        public void LoadAd(AdRequest request, string adUnitId) { Load(adUnitId); }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            MobileAds.Raise(
                () => OnAdOpening?.Invoke(this, EventArgs.Empty),
                () => OnAdStarted?.Invoke(this, EventArgs.Empty),
                () => OnAdRewarded?.Invoke(this, new Reward()),
                () => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }
}
