/*
 * Singleton component that relays AdvController's rewarded and interstitial ad events to PlayMaker
 * as global events and records granted rewards in PlayerPrefs. Awake subscribes the handlers, so
 * the AdvController instance must be reachable by then. The reward-taken event runs
 * RewardedAction, which marks the rewarded game and then broadcasts.
 */
using System;
using HutongGames.PlayMaker;
using Beldero.ToolKit.AdMob;
using UnityEngine;

public class FFAdvController : GlobalSingletonBehaviour<FFAdvController>
{
    private bool _rewardLoaded;
    private bool _rewardOpened;
    private bool _rewardClosed;
    private bool _rewardStarted;
    private bool _rewardTaked;
    private bool _rewardError;
    
    public bool IsRewardLoaded => _rewardLoaded;
    public bool IsRewardOpened => _rewardOpened;
    public bool IsRewardClosed => _rewardClosed;
    public bool IsRewardStarted => _rewardStarted;
    public bool IsRewardTaked => _rewardTaked;
    public bool IsRewardError => _rewardError;
    
    public void Awake()
    {
        
        AdControllerSingleton<AdvController>.instance.OnRewardAdLoaded += RewardLoaded;
        AdControllerSingleton<AdvController>.instance.OnRewardAdOpened += RewardOpened;
        AdControllerSingleton<AdvController>.instance.OnRewardAdClosed += RewardClosed;
        AdControllerSingleton<AdvController>.instance.OnRewardAdTakeReward += RewardTake;
        AdControllerSingleton<AdvController>.instance.OnRewardAdFailedToLoad +=RewardAdFailedToLoad;
        AdControllerSingleton<AdvController>.instance.OnRewardAdStarted += RewardAdStarted;
        AdControllerSingleton<AdvController>.instance.OnInterstitialAdClosed += OnInterstitialAdClosed;
    }
    
    private void OnInterstitialAdClosed(object sender, EventArgs e)
    {
        PlayMakerFSM.BroadcastEvent("Total/ClosedInter");
    }

    private void RewardAdStarted(object sender, EventArgs e)
    {
    
    }

    /// <summary>
    /// Besides the broadcast, the failure is kept in PlayerPrefs as "Total/RewardError" = 1;
    /// nothing in this class resets it.
    /// </summary>
    private void RewardAdFailedToLoad(object sender, EventArgs e)
    {
        PlayMakerFSM.BroadcastEvent("Total/NoRewardVideo");
        PlayerPrefs.SetInt("Total/RewardError",1);
    }

    private void RewardTake(object sender, EventArgs e)
    {
        RewardedAction();
    }

    private void RewardClosed(object sender, EventArgs e)
    {
        PlayMakerFSM.BroadcastEvent("Total/ClosedVideo");
    }

    private void RewardOpened(object sender, EventArgs e)
    {
    
    }

    private void RewardLoaded(object sender, EventArgs e)
    {
        
    }

    /// <summary>
    /// The FSM global int "Total/RewardedGame" is the game index. The reward time is saved as
    /// current-culture DateTime text under "Total/RewardedTime" plus that index, and the char at
    /// that index in "Total/RewardedGames" becomes '1'. With index 3, a stored "0010" becomes
    /// "0011". An index past the string's end throws IndexOutOfRangeException before the broadcast.
    /// </summary>
    public static void RewardedAction()
    {
        PlayerPrefs.SetString("Total/RewardedTime" + FsmVariables.GlobalVariables.GetFsmInt("Total/RewardedGame").Value.ToString(), DateTime.Now.ToString());
        char[] newarr = PlayerPrefs.GetString("Total/RewardedGames","00000000000000000").ToCharArray();
        newarr[FsmVariables.GlobalVariables.GetFsmInt("Total/RewardedGame").Value] = '1';
        PlayerPrefs.SetString("Total/RewardedGames", new string(newarr));
        PlayMakerFSM.BroadcastEvent("Total/RewardedVideo");

    }
}
