/*
 * Two seconds after Start, builds five adapter objects and passes them to
 * AdMobServiceLocator.Configure. The adapters supply analytics, purchase status, the user's
 * country, and whether interstitial and rewarded ads should load. Both load checks apply the same
 * in-app-only rule, each reading its own ad type's flag. Debug builds also instantiate a prefab
 * loaded from Resources.
 */
using Beldero.ToolKit.AdMob;
using System.Collections;
using UnityEngine;

public class RN_InitAds : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(Wait());
    }

    public IEnumerator Wait()
    {
        yield return new WaitForSeconds(2);
        AdAnalytics adAnalytics = new AdAnalytics();
        AdInAppProductStatus products = new AdInAppProductStatus();
        AdCountryAnalyzer analyzer = new AdCountryAnalyzer();
        AdInterstNeedLoad needLoad = new AdInterstNeedLoad();
        AdRewardedNeedLoad rewardNeed = new AdRewardedNeedLoad();
        AdMobServiceLocator.Configure(adAnalytics, products, analyzer, needLoad, rewardNeed);

        string str = FFAdSettings.InterGamesIap;
        if (Debug.isDebugBuild)
        {
            Instantiate(Resources.Load<GameObject>("FFEasyJira"));
        }
    }
}

public class AdAnalytics : IAnalyticsSender
{
    public void SendPackage(string adType, string state)
    {
        // Builds the key from the ad type and the state, applies SetStore, then passes it to
        // Create and sends the result through AnalyticsService.
        AnalyticsService.instance.TrackEvent(AnalyticsKey.Create(new AppAnalyticsKey(adType, state).SetStore()), new System.Collections.Generic.Dictionary<string, object>());
    }
}

public class AdInAppProductStatus : IInAppProductStatus
{
    /// <summary>
    /// The reference is read once when this object is constructed.
    /// </summary>
    private InAppProducts products = InAppProducts.instance;

    public string[] iaps = new string[] { "alllevels", "level1", "level2", "level3", "level4", "level5", "noads" };

    /// <summary>
    /// Returns true if any of the seven products is unlocked, checking them in array order and
    /// stopping at the first hit.
    /// </summary>
    public bool IsPurchased
    {
        get
        {
            for (int i = 0; i < iaps.Length; i++)
                if (products.GetUnlock(iaps[i])) return true;
            return false;
        }
    }
}

public class AdCountryAnalyzer : ICountryAnalyzer
{
    public string UserCountry
    {
        get
        {
            return RENNOVIA.Services.Monetisation.CountryAnalyzer.userCountry.ConvertToString();
        }
    }
}

public class AdInterstNeedLoad : INeedLoadInterstitialAd
{
    public bool NeedLoad
    {
        get
        {
            if (ShowInterstitial())
                return true;

            return false;
        }
    }

    private bool ShowInterstitial()
    {
        if (!CheckIapOnlyMode())
            return true;
        return false;
    }

    /// <summary>
    /// Returns true when InAppMode is set, or IsWrongCountry is true while ShowAdIfCountryUnknown
    /// is on, and interstitials are not allowed in that mode. NeedLoad is the inverse of this
    /// result. Example: InAppMode on and OnInterstitialAdWhenInAppMode off gives NeedLoad false.
    /// </summary>
    private bool CheckIapOnlyMode()
    {
        if (Beldero.ToolKit.AdMob.AdSettings.InAppMode ||
            (FFAdSettings.IsWrongCountry() && Beldero.ToolKit.AdMob.AdSettings.ShowAdIfCountryUnknown))
        {
            if (!Beldero.ToolKit.AdMob.AdSettings.OnInterstitialAdWhenInAppMode)
            {
                return true;
            }
        }
        return false;
    }
}

public class AdRewardedNeedLoad: INeedLoadRewardAd
{
    public bool NeedLoad
    {
        get
        {
            if (ShowRewarded())
                return true;

            return false;
        }
    }

    private bool ShowRewarded()
    {
        if (!CheckIapOnlyMode())
            return true;
        return false;
    }

    /// <summary>
    /// Applies the same rule as the interstitial check, but reads OnRewardAdWhenInAppMode instead.
    /// </summary>
    private bool CheckIapOnlyMode()
    {
        if (Beldero.ToolKit.AdMob.AdSettings.InAppMode ||
            (FFAdSettings.IsWrongCountry() && Beldero.ToolKit.AdMob.AdSettings.ShowAdIfCountryUnknown))
        {
            if (!Beldero.ToolKit.AdMob.AdSettings.OnRewardAdWhenInAppMode)
            {
                return true;
            }
        }
        return false;
    }
}
