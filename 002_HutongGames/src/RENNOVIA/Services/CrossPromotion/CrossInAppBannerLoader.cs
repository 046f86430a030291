/*
 * Records one in-app purchase and loads, for each UI language, a promotional banner from the first
 * not-installed app in that language's list, moving on to the next app when a download fails. Run
 * stores the product in local prefs, accepting only the first one, then starts a seconds timer and
 * begins loading for the current language; Prewarm only begins loading. RequestBanner gives out
 * one banner copy: it sets the persisted disabled flag, stops the timer, sends analytics, stops
 * reacting to language changes, and starts a coroutine that destroys every loaded banner once the
 * copy becomes null. Per-language progress lives in _loadingData, and the timer is saved to
 * PlayerPrefs every second and read back in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RENNOVIA.Services.CrossPromotion
{
  /// <summary>
  /// Class that loads (per UI language) and provides the banner that is shown once after an inapp purchase,
  /// with all the analytics and logging.
  /// </summary>
  public class CrossInAppBannerLoader : MonoBehaviour
  {
		/// <summary>
		/// Prefix for the three local-pref keys below, each built once through
		/// CPMgLocalPrefs.CreateKey and then cached in its backing field.
		/// </summary>
		private const string _prefsKeyPrefix = "banner.inapp.";
		private PromoBannerCopy _activeBannerCopy;
		/// <summary>
		/// Whole seconds counted while _runTimer is set, restored in Awake and sent as "timer" with
		/// the banner analytics.
		/// </summary>
		private int _seconds;
		// Time.time isn't the same as PlayerPrefs.GetInt(key) because we mystically can lose values between dozens of runtime sessions, 
		// but have fixed values overall. But Time.time is less in such cases, so I decided to use timer as not precise as using Time.time.
		private float _ticker;
		/// <summary>
		/// Set by Run and cleared by RequestBanner; Update counts seconds only while it is true.
		/// </summary>
		private bool _runTimer;
		// usually, Product Name is in form "com.xxx.product_id", but also it can be just "product_id"
		private string _productNamePrefsKey { get { if (string.IsNullOrEmpty(__productNamePrefsKey)) { __productNamePrefsKey = CPMgLocalPrefs.CreateKey(_prefsKeyPrefix + "product"); } return __productNamePrefsKey; } }
		private string __productNamePrefsKey;
		private string _bannerIsDisabledPrefsKey { get { if (string.IsNullOrEmpty(__bannerIsDisabledPrefsKey)) { __bannerIsDisabledPrefsKey = CPMgLocalPrefs.CreateKey(_prefsKeyPrefix + "disabled"); } return __bannerIsDisabledPrefsKey; } }
		private string __bannerIsDisabledPrefsKey;
		private string _timerPrefsKey { get { if (string.IsNullOrEmpty(__timerPrefsKey)) { __timerPrefsKey = CPMgLocalPrefs.CreateKey(_prefsKeyPrefix + "timer"); } return __timerPrefsKey; } }
		private string __timerPrefsKey;
		// data depended on current language
		private Dictionary<CyreDorUILang, LangDataSet> _loadingData = new Dictionary<CyreDorUILang, LangDataSet>();
		/// <summary>
		/// Loading state for one language: the app list, a cursor into it, whether a download is
		/// pending, and the loaded banner.
		/// </summary>
		private class LangDataSet
		{
			public List<AppBundleInfo> appList;
			public int appCounter;
			public bool inProgress;
			public PromoBannerOriginal banner;

			public LangDataSet(CyreDorUILang lang)
			{
				appList = GlobalSingletonBehaviour<CrossPromoStateController>.instance.GetInappAppList(lang);
				// Starts at -1 so the first GetNextApp call looks at index 0.
				appCounter = -1;
				inProgress = false;
				banner = null;
			}

			/// <summary>
			/// An empty list is not completed until GetNextApp has run once: it moves the cursor
			/// from -1 to 0, returns null, and 0 &gt;= 0 then holds.
			/// </summary>
			public bool isCompleted { get { return banner != null || appCounter >= appList.Count; } }

			/// <summary>
			/// Moves the cursor to the next app that is not installed. Example with [installed A,
			/// B]: the cursor goes to 0, skips A, then goes to 1 and returns B; the next call moves
			/// it to 2 and returns null.
			/// </summary>
			public AppBundleInfo GetNextApp()
			{
				while(appCounter < appList.Count) {
					appCounter++;
					if (appCounter < appList.Count && !appList[appCounter].isInstalled) {
						break;
					}
				}
				if (appCounter >= appList.Count)
					return null;

				return appList[appCounter];
			}
		}

    #region flag helper methods

    /// <summary>
    /// Persisted flag set when RequestBanner first reaches its handout path; once set, RunLoader
    /// and RequestBanner return without loading or showing anything.
    /// </summary>
    public bool bannerDisplayIsDisabled
    {
      get {
				return CPMgLocalPrefs.GetBool(_bannerIsDisabledPrefsKey);
      }
    }
    
    #endregion

    #region Logging helpers and fields

		private AppSettings.PromoSettings.ProcessingAndAnalyticsLog _logSettings { get { return AppSettings.instance.promo.inappBannerUsageLog; } }

		private void Log (params object[] text)
		{
			LogMessage (CrossLogger.MessageType.Info, text);
		}
		
		private void LogError (params object[] text)
		{
			LogMessage (CrossLogger.MessageType.Error, text);
		}
		
		private void LogWarning (params object[] text)
		{
			LogMessage (CrossLogger.MessageType.Warning, text);
		}

		private void LogMessage (CrossLogger.MessageType msgType, params object[] text)
		{
			if (!_logSettings.processing.enabled)
				return;
			
			CrossLogger.LogMsg (msgType, _logSettings.processing.messageColor, "CrossInAppBanner", text);
		}
		
    #endregion

    #region Main methods

    /// <summary>
    /// Starts loading without recording a purchase or starting the timer.
    /// </summary>
    public void Prewarm()
    {
      RunLoader();
    }

    /// <summary>
    /// Only the first product is kept; later calls just log an error. Saving to file right away
    /// keeps the purchase across sessions.
    /// </summary>
    public void Run(string productName)
    {
			string registeredProductName = CPMgLocalPrefs.GetString(_productNamePrefsKey);
			if (string.IsNullOrEmpty(registeredProductName)) {
				Log("Registered inapp purchase! Product = ", productName);
				CPMgLocalPrefs.SetString(_productNamePrefsKey, productName);
				CPMgLocalPrefs.TriggerSaveToFile();
				SendActionAnalytics(productName, "buy");
				_runTimer = true;
				RunLoader();
			} else {
				LogError("Can not register purchase of product ", productName, " because product ", registeredProductName, " was registered first. Only one purchase can be processed.");
			}
    }

    /// <summary>
    /// Returns null without setting the disabled flag if no purchase is recorded, if the language
    /// is new (loading is then started), or if loading is still running.
    /// </summary>
    public PromoBannerCopy RequestBanner()
    {
      Log("Request banner for current language (", GlobalSingletonBehaviour<AppState>.instance.currentLangStr, ")");
      if (bannerDisplayIsDisabled)
      {
        Log("Can not show banner bacause its display is disabled (it has been shown already).");
        return null;
      }
			string productName = CPMgLocalPrefs.GetString(_productNamePrefsKey);
			if (string.IsNullOrEmpty(productName)) {
				LogError("Can not show banner because no inapp purchase was registered!");
				return null;
			}

      CyreDorUILang lang = GlobalSingletonBehaviour<AppState>.instance.currentLang;  
      if(!_loadingData.ContainsKey(lang))
      {
        Log("Banner for this language (", lang, ")  is unavalilable as of now (this language is new to the loader), but we'll requset its download immediately.");
        LoadBanner(lang);
        return null;
      }
      if(!_loadingData[lang].isCompleted)
      {
        Log("Banner for this language (", lang, ")  is unavailable as of now, but we'll keep loading.");
        return null;
      }

      // The flag is set even when no banner was found, so a request made after loading finishes
      // uses up the single display.
      CPMgLocalPrefs.SetBool(_bannerIsDisabledPrefsKey, true); 
			CPMgLocalPrefs.TriggerSaveToFile();
			_runTimer = false;


      // The copy from ShowInAppBanner is what the caller gets; if no banner was loaded, "noApps"
      // analytics are sent instead.
      _activeBannerCopy = _loadingData[lang].banner != null ? _loadingData[lang].banner.ShowInAppBanner() : null;
      if(_activeBannerCopy != null)
      {
        Log("Satisfying banner request: banner " + _loadingData[lang].banner.appTag + " will be shown");
				SendAnalytics(productName, new System.Collections.Generic.Dictionary<string, object> {
						{ "tag", _loadingData[lang].banner.appTag },
						{ "timer", _seconds.ToString() }
					});
			} else {
        Log("Satisfying banner request: no banner is suitable, so we can't show anything");
        SendActionAnalytics(productName, "noApps");
			}

      // This coroutine polls _activeBannerCopy, which this loader sets only here.
      StartCoroutine(WaitAndRelease());
      // Without this, a later language change would start new banner downloads.
      GlobalSingletonBehaviour<AppState>.instance.AppLanguageChanged -= OnAppLanguageChanged;
      return _activeBannerCopy;
    }

    private void RunLoader()
    {
      Log("Run loader for current language (", GlobalSingletonBehaviour<AppState>.instance.currentLangStr, ")");

      if (bannerDisplayIsDisabled)
      {
        Log("Banner display is disabled (it has been shown already).");
        return;
      }

      LoadBanner(GlobalSingletonBehaviour<AppState>.instance.currentLang);
    }

    #endregion

    #region banner loading

    /// <summary>
    /// Creates the language's state on first use and does nothing if loading is finished or a
    /// download is pending; otherwise it requests the next app's banner bundle. The failure
    /// callback calls this method again, so failures move down the list until a banner loads or the
    /// list ends.
    /// </summary>
    private void LoadBanner(CyreDorUILang lang)
    {
      Log("Request banner loading for ", lang, "language");
      if (!_loadingData.ContainsKey(lang))
      {
        _loadingData.Add(lang, new LangDataSet(lang));
      }
      if (_loadingData[lang].isCompleted)
      {
        Log("Loading process for ", lang, " language is completed. Banner ", _loadingData[lang].banner != null ? " was successfully loaded" : " was not loaded");
        return;
      }

      if (_loadingData[lang].inProgress)
      {
        Log("Loading process for ", lang, " language is already waiting for a banner download.");
        return;
      }

      AppBundleInfo appInfo = _loadingData[lang].GetNextApp();
      if (appInfo == null) {
        Log("Loading process for ", lang, " failed. Reached end of apps list and did not find any suitable banner");
        return;
      }

			Log("Start loading process for ", lang, ". Request banner for ", appInfo.appTag);
      _loadingData[lang].inProgress = true;
      // The callbacks get the language back from the bundle name, so that name must decode to the
      // same language key.
      GlobalSingletonBehaviour<CrossManager>.instance.bundleManager.GetPrefabAsync(appInfo.GetBannerAssetBundleName(lang), OnBannerDownload, OnBannerDownloadFailure);
    }
    
    /// <summary>
    /// Tag and language are parsed from the bundle name; the language is used to index _loadingData
    /// without a check, so it must already be a key there.
    /// </summary>
    private void OnBannerDownload(PromoPrefabLoadEventArgs args)
    {
      string tag = StringUtils.GetAppTag(args.bundleName);
      CyreDorUILang lang = StringUtils.GetLangFromBundleName(args.bundleName);
      if (_logSettings.processing.enabled) {
				Debug.Log("CP/Inapp banner: Processing loaded banner (" + lang + ", " + tag + ") at " + Time.time);
			}
      string abName = StringUtils.GetInappBannerObjName(tag, lang);
			
			args.prefab.name = abName;
			// The container sits under this loader, holds the prefab and carries
			// PromoBannerOriginal; WaitAndRelease later destroys this container.
			GameObject abContainer = new GameObject(abName);
      CrossUtils.SetParent (abContainer.transform, transform);
      CrossUtils.SetParent (args.prefab.transform, abContainer.transform);
      PromoBannerOriginal banner = CrossUtils.SafeAddComponent<PromoBannerOriginal>(abContainer);
      banner.appTag = tag;
      banner.bundleRevision = StringUtils.GetBundleRevisionFromBundleName(args.bundleName);
      _loadingData[lang].banner = banner;
      _loadingData[lang].inProgress = false;

      Log("Successfully downloaded banner ", tag, " for ", lang, " language");
    }

    private void OnBannerDownloadFailure(PromoPrefabLoadEventArgs args)
    {
      string tag = StringUtils.GetAppTag(args.bundleName);
      CyreDorUILang lang = StringUtils.GetLangFromBundleName(args.bundleName);

      Log("Failed to download banner ", tag, " for ", lang, " language");
      // inProgress must be cleared first, or LoadBanner would return early instead of trying the
      // next app.
      _loadingData[lang].inProgress = false;
      LoadBanner(lang);
    }
    
    #endregion

    #region analytics
    
		private void SendActionAnalytics(string productName, string action)
		{
			SendAnalytics(productName, new System.Collections.Generic.Dictionary<string, object> {
				{ "action", action }
			});
		}

		/// <summary>
		/// Adds the "product" key to every event; Dictionary.Add throws if it is already there, and
		/// none of the callers here pass it. The logging variant is used when analytics logging is
		/// enabled.
		/// </summary>
		private void SendAnalytics(string productName, System.Collections.Generic.Dictionary<string, object> eventData)
		{
			eventData.Add("product", productName);
			string eventName = CPAnalytics.bannerInappEvent;
			if (_logSettings.analytics.enabled) {
				CPAnalytics.SendEventAndLog (eventName, eventData, _logSettings.analytics.messageColor);
			} else {
				CPAnalytics.SendEvent (eventName, eventData);
			}
		}
		
    #endregion
    
    /// <summary>
    /// A previous language of NONE means the language is being set for the first time, so no load
    /// is started.
    /// </summary>
    void OnAppLanguageChanged(LanguageChangedEventArgs args) 
    {
      if (args.PreviousLanguage == CyreDorUILang.NONE)
        return;
        
      Log("Registered language change");
      RunLoader();
    }

    /// <summary>
    /// Checks once per second; after the copy becomes null it destroys each loaded banner's
    /// container, while the _loadingData entries stay.
    /// </summary>
    System.Collections.IEnumerator WaitAndRelease()
    {
      while(_activeBannerCopy != null)
      {
        yield return new WaitForSeconds(1);
      }
      Log("Destroying all loaded banners");
      foreach(var val in _loadingData)
      {
        if(val.Value.banner != null)
        {
          Destroy(val.Value.banner.gameObject);
        }
      }
    }

		/// <summary>
		/// The subscription made here is removed only in RequestBanner.
		/// </summary>
		void Awake()
		{
			GlobalSingletonBehaviour<AppState>.instance.AppLanguageChanged += OnAppLanguageChanged;

			// Restoring the saved count lets the timer carry on across sessions.
			_seconds = PlayerPrefs.GetInt(_timerPrefsKey, 0);
		}

		/// <summary>
		/// Example: frames of 0.4, 0.4 and 0.3 s bring _ticker to 1.1, which adds one second and
		/// resets it to 0, so the extra 0.1 s is dropped.
		/// </summary>
		void Update()
		{
			if (!_runTimer)
				return;

			_ticker += Time.deltaTime;
			if (_ticker >= 1f) {
				_seconds++;
				PlayerPrefs.SetInt(_timerPrefsKey, _seconds);
				_ticker = 0f;
			}
		}
  }
}
