/*
 * Defines the ad client contract: a load state, lifecycle events for interstitial and rewarded
 * ads, load queries and show calls. AdState is declared outside the namespace, so it lives in the
 * global namespace.
 */
using System;

public enum AdState
{
    NotLoaded,
    Loaded,
}

namespace Beldero.ToolKit.AdMob
{
    public interface IAdMobClient 
    {
        AdState State { get; }
        event EventHandler OnInterstitialAdClosed;
        event EventHandler OnInterstitialAdOpened;
        event EventHandler OnInterstitialAdLoaded;
        event EventHandler OnInterstitialAdFailedToLoad;
        
        event EventHandler OnRewardAdClosed;
        /// <summary>
        /// Raised separately from OnRewardAdClosed, so subscribers can tell a granted reward apart
        /// from the ad simply closing.
        /// </summary>
        event EventHandler OnRewardAdTakeReward;
        event EventHandler OnRewardAdOpened;
        event EventHandler OnRewardAdLoaded;
        event EventHandler OnRewardAdFailedToLoad;
        event EventHandler OnRewardAdStarted;

        bool InterstitialAdIsLoaded();
        bool RewardAdIsLoaded();
        void ShowRewardVideo();
        void ShowInterstitialAd();
        bool DelayToStartAdIsOver();
    }
}
