/*
 * Loads the game's ad settings from Unity RemoteSettings into read-only static properties when any
 * static member is first touched, and mirrors each value into PlayerPrefs under its own key. The
 * typed helpers differ only in the value type they read and write. None of the calls here passes
 * loadOnce, so each one returns the current remote value and overwrites the stored copy. Which
 * remote keys feed RewardGames and InterGames depends on AdSettings in-app mode and on
 * IsWrongCountry. IsPremium, IsWrongCountry and IsGamesCountToShowAds are query helpers for other
 * code to call later.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using Beldero.ToolKit.AdMob;

public static class FFAdSettings
{
    public static string InterruptedMinigameExitInterstitialEnabled { get; private set; }
    public static string MinigameExitInterstitialEnabled { get; private set; }
    public static string InterruptedMinigameReloadInterstitialEnabled { get; private set; }
    public static string MinigameReloadInterstitialEnabled { get; private set; }
    public static int IsRewardForm { get; private set; }
    public static string RewardGamesIap { get; private set; }
    public static string RewardGames { get; private set; }
    public static string InterGamesIap { get; private set; }
    public static string InterGames { get; private set; }
    public static float ShowRewardCloseButtonAfter { get; private set; }
    public static float RewardRepeatHours { get; private set; }
    public static bool ShowInterStartToMap { get; private set; }
    public static int OnRewardAdWhenInAppMode { get; private set; }
    public static int OnInterstitialAdWhenInAppMode { get; private set; }
    public static int CountGames { get; private set; }
    public static bool ShowInterMapToGame { get; private set; }
    public static int InterCountIfNoReward { get; private set; }
    public static int RewardFormStyleButton { get; private set; }
    public static bool NoAdPackageBought { get; private set; }
    public static bool NBOEnabled { get; private set; }
    public static bool TestIsPremium { get; set; }
    public static class RewardFormButtonsPartner { public const int Boss_Dog = 0, High_Score = 1; }

    /// <summary>
    /// A static constructor runs once, before the first access to any static member.
    /// SetVariablesFromRemote is called only from here, so the properties keep the values
    /// RemoteSettings held at that moment and do not follow later remote updates.
    /// </summary>
    static FFAdSettings()
    {
        SetVariablesFromRemote();
    }

    private static void SetVariablesFromRemote()
    {
        NBOEnabled = SetRemoteBool("rennovia_goo_nbo_enabled", "Nbo/Enabled", false);
        // This value comes from PlayerPrefs, not RemoteSettings. bool.Parse accepts only "True" or
        // "False" (any case, surrounding whitespace allowed), and any other stored text throws. An
        // exception here surfaces as a TypeInitializationException on the first use of this class.
        NoAdPackageBought = bool.Parse(PlayerPrefs.GetString("ad/NoAdPackageBought", bool.FalseString));
        
        ShowInterMapToGame = SetRemoteBool("rennovia_goo_ad_showInterMapToGame","ad/ShowInterMapToGame", false);
        ShowInterStartToMap = SetRemoteBool("rennovia_goo_ad_showInterStartToMap","ad/ShowInterStartToMap", false);
        // Unlike SetRemoteBool, the string, int and float helpers pass their default only to
        // PlayerPrefs on the loadOnce path. Here a missing remote key therefore gives
        // RemoteSettings' own fallback, which is an empty string for GetString and 0 for GetInt
        // and GetFloat.
        InterruptedMinigameExitInterstitialEnabled = SetRemoteString("rennovia_goo_ad_interruptedMinigameExitInterstitialEnabled","ad/InterruptedMinigameExitInterstitialEnabled"  ,"False");
        InterruptedMinigameReloadInterstitialEnabled = SetRemoteString("rennovia_goo_ad_interruptedMinigameReloadInterstitialEnabled", "ad/InterruptedMinigameReloadInterstitialEnabled", "False");
        MinigameExitInterstitialEnabled  = SetRemoteString("rennovia_goo_ad_minigameExitInterstitialEnabled", "ad/MinigameExitInterstitialEnabled", "False");
        MinigameReloadInterstitialEnabled = SetRemoteString("rennovia_goo_ad_minigameReloadInterstitialEnabled", "ad/MinigameReloadInterstitialEnabled", "False");
        IsRewardForm = SetRemoteInt("rennovia_goo_ad_isRewardForm","Total/IsRewardForm",1);
        ShowRewardCloseButtonAfter = SetRemoteFloat("rennovia_goo_ad_showRewardCloseButtonAfter","Total/ShowRewardCloseButtonAfter",1);
        OnRewardAdWhenInAppMode = SetRemoteInt("rennovia_goo_ad_onRewardAdWhenInAppMode","Total/OnRewardAdWhenInAppMode",0);
        OnInterstitialAdWhenInAppMode = SetRemoteInt("rennovia_goo_ad_onInterstitialAdWhenInAppMode","Total/OnInterstitialAdWhenInAppMode",0);
        CountGames = SetRemoteInt("rennovia_goo_ad_countGames", "Total/CountGames", 0);     
        InterCountIfNoReward = SetRemoteInt("rennovia_goo_ad_interCountIfNoReward", "Total/InterCountIfNoReward", 0);
        RewardFormStyleButton = SetRemoteInt("rennovia_goo_ad_rewardButton", "Total/RewardButtonStyle", 0);

        // && binds tighter than ||. The in-app keys are chosen when AdSettings.InAppMode and
        // AdSettings.OnRewardAdWhenInAppMode are both set. They are also chosen when the country
        // is flagged, AdSettings.ShowAdIfCountryUnknown is false and
        // AdSettings.OnRewardAdWhenInAppMode is set. Both branches store under the same
        // PlayerPrefs key, so the stored copy does not show which remote key it came from.
        if (AdSettings.InAppMode && AdSettings.OnRewardAdWhenInAppMode ||
            IsWrongCountry() && !AdSettings.ShowAdIfCountryUnknown && AdSettings.OnRewardAdWhenInAppMode)
        {
            RewardGames = SetRemoteString("rennovia_goo_ad_rewardGamesIap", "Total/RewardGames", "00000000000000000");
        }
        else
        {
            RewardGames = SetRemoteString("rennovia_goo_ad_rewardGames","Total/RewardGames","00000000000000000");
        }

        // Same shape as the reward choice above, except that the country branch here takes
        // AdSettings.ShowAdIfCountryUnknown as true where the reward choice takes it as false.
        // IsWrongCountry is called again and logs the country a second time.
        if (AdSettings.InAppMode && AdSettings.OnInterstitialAdWhenInAppMode ||
            IsWrongCountry() && AdSettings.ShowAdIfCountryUnknown && AdSettings.OnInterstitialAdWhenInAppMode)
        {
            InterGames = SetRemoteString("rennovia_goo_ad_interstitialGamesIap", "Total/InterstitialGames", "00000000000000000");
        }
        else
        {
            InterGames = SetRemoteString("rennovia_goo_ad_interstitialGames", "Total/InterstitialGames", "00000000000000000");
        }
        
        
        
        // These two values bypass the helpers: they are written straight to PlayerPrefs with a
        // fallback passed to GetString, get no static property and are not logged.
        PlayerPrefs.SetString("Total/OpenRewardMode", RemoteSettings.GetString("rennovia_goo_ad_openRewardMode", "Simple"));
        PlayerPrefs.SetString("Total/Sounds/Adssphrase", RemoteSettings.GetString("app_goo_ad_adssphrase","1"));
    }

    /// <summary>
    /// With loadOnce, a non-empty remote value is taken and stored only while PlayerPrefs
    /// "Total/FirstLaunch" is "True" or absent. Otherwise the value stored earlier under ppKey is
    /// returned, or defaultValue if there is none. This method never changes "Total/FirstLaunch"
    /// itself. Without loadOnce, the remote text is returned and stored as is, even when empty.
    /// </summary>
    private static string SetRemoteString(string remoteName, string ppKey ,string defaultValue, bool loadOnce = false)
    {
        string returned;
        var remote = RemoteSettings.GetString(remoteName);
        
        if (loadOnce)
        {
            if(!string.IsNullOrEmpty(remote)&&loadOnce)
                if (PlayerPrefs.GetString("Total/FirstLaunch","True") == "True")
                {
                    Debug.Log(remote);
                    returned=remote;
                    PlayerPrefs.SetString(ppKey, remote);
                }
                else
                {
                    returned = PlayerPrefs.GetString(ppKey,defaultValue);
                }
            else
            {
                returned = PlayerPrefs.GetString(ppKey,defaultValue);
            }
        }
        else
        {
            returned = remote;
            PlayerPrefs.SetString(ppKey, remote);
        }
        
        Debug.Log("[STRING REMOTE] "+remoteName+" "+remote);
        
        return returned;
    }
    /// <summary>
    /// Same scheme as SetRemoteString, except that the loadOnce path checks RemoteSettings.HasKey
    /// instead of a non-empty value, so a remote 0 is accepted on first launch.
    /// </summary>
    private static int SetRemoteInt(string remoteName, string ppKey ,int defaultValue, bool loadOnce = false)
    {
        int returned;
        
        var remote = RemoteSettings.GetInt(remoteName);
        
        if (loadOnce)
        {
            if (RemoteSettings.HasKey(remoteName))
                if(loadOnce)
                    if (PlayerPrefs.GetString("Total/FirstLaunch", "True") == "True")
                    {
                        returned=remote;
                        PlayerPrefs.SetInt(ppKey, remote);
                    }
                    else
                    {
                        returned = PlayerPrefs.GetInt(ppKey, defaultValue);
                    }
                else
                {
                    returned= PlayerPrefs.GetInt(ppKey,defaultValue);
                }
            else
            {
                returned = PlayerPrefs.GetInt(ppKey,defaultValue);
            }
        }
        else
        {
            returned = remote;
            PlayerPrefs.SetInt(ppKey, remote);
        }
        
        Debug.Log("[INT REMOTE] "+remoteName+" "+remote);
        
        return returned;
    }
    /// <summary>
    /// Same scheme as SetRemoteInt, for floats, but without the log line.
    /// </summary>
    private static float SetRemoteFloat(string remoteName, string ppKey ,float defaultValue, bool loadOnce = false)
    {
        float returned;
        
        var remote = RemoteSettings.GetFloat(remoteName);
        
        if (loadOnce)
        {
            if (RemoteSettings.HasKey(remoteName))
                if (PlayerPrefs.GetString("Total/FirstLaunch", "True") == "True")
                {
                    returned=remote;
                    PlayerPrefs.SetFloat(ppKey, remote);
                }
                else
                {
                    returned = PlayerPrefs.GetFloat(ppKey, defaultValue);
                }
            else
            {
                returned = PlayerPrefs.GetFloat(ppKey,defaultValue);
            }
        }
        else
        {
            returned = remote;
            PlayerPrefs.SetFloat(ppKey, remote);
        }

        return returned;
    }
    /// <summary>
    /// Stores the flag in PlayerPrefs as int 1 or 0 and reads it back as true only when the stored
    /// int equals 1. The remote read itself falls back to defaultValue when the key is missing.
    /// </summary>
    private static bool SetRemoteBool(string remoteName, string ppKey ,bool defaultValue, bool loadOnce = false)
    {
        bool returned;
        var remote = RemoteSettings.GetBool(remoteName, defaultValue);
        
        if (loadOnce)
        {
            if (RemoteSettings.HasKey(remoteName))
                if(loadOnce)
                    if (PlayerPrefs.GetString("Total/FirstLaunch", "True") == "True")
                    {
                        returned=remote;
                        PlayerPrefs.SetInt(ppKey, (remote)?1:0);
                    }
                    else
                    {
                        returned = PlayerPrefs.GetInt(ppKey, (defaultValue)?1:0) == 1;
                    }
                else
                {
                    returned= PlayerPrefs.GetInt(ppKey,(defaultValue)?1:0)==1;
                }
            else
            {
                returned = PlayerPrefs.GetInt(ppKey,(defaultValue)?1:0)==1;
            }
        }
        else
        {
            returned = remote;
            PlayerPrefs.SetInt(ppKey, (remote)?1:0);
        }
        
        Debug.Log("[BOOL REMOTE] "+remoteName+" "+remote);
        
        return returned;
    }

    /// <summary>
    /// The &amp;&amp; short-circuits, so InAppProducts.instance is not queried while NBOEnabled is
    /// false.
    /// </summary>
    public static bool IsPremium()
    {
        return NBOEnabled && InAppProducts.instance.GetPremium();
    }

    /// <summary>
    /// Any real country code other than "UN" yields false. string.IsNullOrEmpty covers a null
    /// reference, while the quoted "null" only matches that literal text.
    /// </summary>
    public static bool IsWrongCountry()
    {
        var userCountry = AdMobServiceLocator.CountryAnalyzer.UserCountry;
        Debug.Log("[AD] Country detected as "+userCountry);
        
        return userCountry == "RestOfWorld" || userCountry == "AllCurrentUsers"  || 
               userCountry == "null" || userCountry == "UN" || string.IsNullOrEmpty(userCountry); 
    }

    /// <summary>
    /// The counter reads as 0 when it was never stored, so with CountGames 0 this is true from the
    /// start. With CountGames 3 it turns true once the stored count reaches 3.
    /// </summary>
    public static bool IsGamesCountToShowAds()
    {
        var CountOfStartMiniGames = PlayerPrefs.GetInt("ad/CountOfStartMiniGames");
        if (CountOfStartMiniGames >= CountGames)
            return true;
        return false;
    }
}
