/*
 * Describes one promoted app from the cross-promotion config: its tag, supported languages, and
 * icon and banner bundle codes. itemIsValid runs VerifyInputData once and caches the result. The
 * other members answer installation, country and language questions through the controllers and
 * build asset bundle names.
 */
using System;
using UnityEngine;
using System.Linq;
using RENNOVIA.Services.DynamicLinks;
using RENNOVIA.Services.Monetisation;

namespace RENNOVIA.Services.CrossPromotion
{
  [Serializable]
  public class AppBundleInfo
  {
    [SerializeField] 
    private String _appTag;
    public String appTag { get { return _appTag; } }

    [SerializeField]
    private CyreDorUILang[] _languages;

    [SerializeField] 
    private String _icoBundleCode = String.Empty;

    [SerializeField] 
    private String _bannerBundleCode = String.Empty;

    /// <summary>
    /// Not serialized, so each loaded instance validates again on its first itemIsValid read.
    /// </summary>
    private bool _init;
    private bool _isValid = true;
    public bool itemIsValid
    {
      get
      {
        if (!_init)
        {
          _init = true;
          _isValid = VerifyInputData();
        }
        return _isValid;
      }
    }

    public bool isInstalled
    {
      get { return AppsIdentifiersContoller.instance.IsInstalled(appTag, true); }
    }

    public bool isAvailableInCurrentCountry
    {
      get { return AppsCountriesController.instance.IsAvailableInCountry(appTag, CountryAnalyzer.userCountry); }
    }

    public bool IsLanguageAvailable(CyreDorUILang lang)
    {
      // Throws when _languages is null; CrossPromoState reads itemIsValid first, and that check
      // rejects a null or empty list.
      return _languages.Any(supportedLang => supportedLang == lang);
    }

    public string GetIconAssetBundleName(CyreDorUILang lang)
    {
      return GetAssetBundleName("ico", _icoBundleCode, lang);
    }

    public string GetBannerAssetBundleName(CyreDorUILang lang)
    {
      return GetAssetBundleName("banner", _bannerBundleCode, lang);
    }

    /// <summary>
    /// Rejects, with a logged reason, any entry that is missing a field, uses the running app's own
    /// tag, lacks an entry for the current platform, or has an icon or banner code whose revision
    /// PromoBundleRevisions does not support.
    /// </summary>
    private bool VerifyInputData()
    {
      if (String.IsNullOrEmpty(_appTag) || String.IsNullOrEmpty(_icoBundleCode) || String.IsNullOrEmpty(_bannerBundleCode) ||
          _languages == null || _languages.Length == 0)
      {
        CrossPromoStateController.LogError("Check '_bundles' list in config file - this entry is unusable: _appTag = ", _appTag);
        return false;
      }

      if (_appTag == AppSettings.instance.appInfo.appTag)
      {
        CrossPromoStateController.LogError("Remove your app's entry from '_bundles' list in config file: _appTag = ", _appTag);
        return false;
      }

      if (!AppsIdentifiersContoller.instance.HasCurrentPlatformEntry(_appTag))
      {
        CrossPromoStateController.LogError("Remove this app's entry from '_bundles' list in config file - it does not support current platform: _appTag = ", _appTag);
        return false;
      }

      if (!PromoBundleRevisions.IsRevisionSupported(StringUtils.GetBundleRevisionFromBundleCode(_icoBundleCode)))
      {
        CrossPromoStateController.LogError("Icon bundle revision is not supported by this version of app: _appTag = ", _appTag);
        return false;
      }

      if (!PromoBundleRevisions.IsRevisionSupported(StringUtils.GetBundleRevisionFromBundleCode(_bannerBundleCode)))
      {
        CrossPromoStateController.LogError("Banner bundle revision is not supported by this version of app: _appTag = ", _appTag);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Joins AutoDetect's store value, "prefab", the tag, the type, the code and the language name
    /// with dashes, then lowercases everything. For example, google, "MyApp", "ico", "A1" and none
    /// give "google-prefab-myapp-ico-a1-none".
    /// </summary>
    private string GetAssetBundleName(string bundleType, string bundleCode, CyreDorUILang lang)
    {
      return string.Format("{0}-{1}-{2}-{3}-{4}-{5}",
        CyreDorStore.std.AutoDetect(),
        "prefab",
        appTag,
        bundleType,
        bundleCode,
        lang.ToString()
        ).ToLowerInvariant();
    }
  }
}
