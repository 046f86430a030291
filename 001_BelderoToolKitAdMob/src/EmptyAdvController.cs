/*
 * An IAdMobClient that shows nothing. Both loaded checks return false, both show calls only call
 * LogError, which does nothing, no event is raised, and State keeps its default.
 */
using System;
using UnityEngine;

namespace Beldero.ToolKit.AdMob
{
    public class EmptyAdvController : MonoBehaviour, IAdMobClient
    {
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

        public bool InterstitialAdIsLoaded()
        {    
            LogError();
            return false;
        }

        public bool RewardAdIsLoaded()
        {
            LogError();
            return false;
        }

        public void ShowRewardVideo()
        {
            LogError();
        }

        public void ShowInterstitialAd()
        {
            LogError();
        }
        
        public bool DelayToStartAdIsOver()
        {
            LogError();
            // Returns true, unlike the loaded checks, so a caller gating on the start delay
            // proceeds and then finds no ad loaded.
            return true;
        }
        
        private static void LogError()
        {
        }
    }
}
