/*
 * Keeps a per-language registry of downloaded cross-promotion icons, hands copies of them to the
 * UI, and re-raises icon and banner events from those copies as static events. Callers first set
 * place counts with SetNumberOfPromosForLanguage. LoadPromoForCurrentLanguage then prunes the
 * registry and starts CrossLoader, whose DownloadedIconEvent feeds each finished icon back into
 * the registry. Icons are read either as a whole list of copies, or by calling
 * CountIconsForCurrentLanguage first and then GetIconCopyByIndex, because indexes refer to the
 * list that the count call caches. A language change marks other languages' icons unused and
 * reloads after a delay. Start waits for the state controller, applies remote delays and cache
 * settings, and only then sets initialized.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public class CrossManager : GlobalSingletonBehaviour<CrossManager>
    {
        /// <summary>
        /// Becomes true only at the end of the Start coroutine, after the remote delay overrides
        /// and cache setup have been applied.
        /// </summary>
        public bool initialized { get; private set; }

        /// <summary>
        /// Initial values come from AppSettings when the component is constructed; Start may
        /// replace both with integer values from RemoteSettings.
        /// </summary>
        private float _loadNewLangDelay = AppSettings.instance.promo.loadNewLangDelay;
        private float _unloadUnusedPromoDelay = AppSettings.instance.promo.unloadUnusedPromoDelay;

        #region Promo Icons Related Data

        /// <summary>
        /// The number of promo places for each language, with CyreDorUILang.none used as the
        /// default.
        /// </summary>
        private Dictionary<CyreDorUILang, int> _numberOfPromosForLang = new Dictionary<CyreDorUILang, int>();
        /// <summary>
        /// Maps a language to the icon originals downloaded for it. An entry with an empty list
        /// means loading has started, which makes LoadPromoForLanguage return early and makes
        /// CheckIconsList skip that language.
        /// </summary>
        private Dictionary<CyreDorUILang, List<PromoIconOriginal>> _loadedIcons = new Dictionary<CyreDorUILang, List<PromoIconOriginal>>();
        /// <summary>
        /// Snapshot written only by CountIconsForCurrentLanguage; it stays null until that is
        /// called, and GetIconCopyByIndex resolves indexes against it.
        /// </summary>
        private List<PromoIconOriginal> _iconOriginals;
        /// <summary>
        /// Buttons already subscribed to, so that requesting a copy of the same icon again does not
        /// attach the handlers twice.
        /// </summary>
        private List<OpenUIViewPromo> _iconSubscriptions = new List<OpenUIViewPromo>();

        #endregion

        #region Public Properties

        private CrossBundleManager _bundleManager;

        public float unloadUnusedPromoDelay { get { return _unloadUnusedPromoDelay; } }

        /// <summary>
        /// Creates the CrossBundleManager component on this object on first access and reuses it
        /// after that.
        /// </summary>
        public CrossBundleManager bundleManager
        {
            get
            {
                if (_bundleManager == null)
                {
                    _bundleManager = gameObject.AddComponent<CrossBundleManager>();
                }
                return _bundleManager;
            }
        }

        /// <summary>
        /// Reading this property creates the in-app banner loader if it does not exist yet.
        /// </summary>
        public bool isInappBannerEnabled
        {
            get
            {
                { return !_inappBannerLoader.bannerDisplayIsDisabled; }
            }
        }

        #endregion

        #region Cross Promotion Loader Related Data

        private CrossLoader _crossLoaderContainer;
        /// <summary>
        /// The downloader is created lazily, and the handler is attached only when the component is
        /// created, so each downloaded icon reaches AddIconToRegistry exactly once per
        /// subscription.
        /// </summary>
        private CrossLoader _crossLoader
        {
            get
            {
                if (_crossLoaderContainer == null)
                {
                    _crossLoaderContainer = gameObject.AddComponent<CrossLoader>();
                    // subscribing to new icons downloaded
                    _crossLoaderContainer.DownloadedIconEvent += AddIconToRegistry;
                }
                return _crossLoaderContainer;
            }
        }

        #endregion

        #region Promo Banners Data

        private CrossInAppBannerLoader _inappBannerLoaderContainer;

        private CrossInAppBannerLoader _inappBannerLoader
        {
            get
            {
                if (_inappBannerLoaderContainer == null)
                {
                    _inappBannerLoaderContainer = CrossUtils.SafeAddComponent<CrossInAppBannerLoader>(gameObject);
                }
                return _inappBannerLoaderContainer;
            }
        }

        #endregion

        #region Logging Data

        /// <summary>
        /// Read from AppSettings on every access instead of being cached.
        /// </summary>
        private AppSettings.PromoSettings.PromoUsageLog _logSettings { get { return AppSettings.instance.promo.promoUsageLog; } }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds or overwrites the place count for one language; a count stored under
        /// CyreDorUILang.none serves any language that has no count of its own.
        /// </summary>
        public void SetNumberOfPromosForLanguage(CyreDorUILang lang, int numberOfPromos)
        {
            if (!_numberOfPromosForLang.ContainsKey(lang))
            { _numberOfPromosForLang.Add(lang, numberOfPromos); }
            else
            { _numberOfPromosForLang[lang] = numberOfPromos; }
            
            Log("set number of promos for ", lang, " lang: ", _numberOfPromosForLang[lang]);
        }

        public void LoadPromoForCurrentLanguage()
        {
            LoadPromoForLanguage(AppState.instance.currentLang);
        }

	    /// <summary>
	    /// Rebuilds _iconOriginals from ready icons whose app is in the current promo list, ordered
	    /// by that list, and returns how many there are; indexes passed to GetIconCopyByIndex are
	    /// valid from 0 up to this value minus one.
	    /// </summary>
	    public int CountIconsForCurrentLanguage()
	    {
			GameObject uiContainer = AppState.instance.uiContainer;
    		_iconOriginals = GetOriginalIconsForLanguage(AppState.instance.currentLang);
    
    		if (_logSettings.processing.enabled)
			{
                System.Text.StringBuilder _msgBuilder = new StringBuilder();
                _msgBuilder.Append(_iconOriginals.Count).Append(" icon(s) for ").Append(AppState.instance.currentLang).Append(" language are available.");
                
                if (_iconOriginals.Count != 0)
                {
                    _msgBuilder.Append(" Here is the list of available apps: ");
                    foreach (var icon in _iconOriginals)
                    {
                        _msgBuilder.AppendLine().Append("     * ").Append(icon.appTag);
                    }
                }
                Log(_msgBuilder);
            }
    		
    		return _iconOriginals.Count;
        }
        
        /// <summary>
        /// Returns null for a negative index, when no count call has cached a snapshot yet, or when
        /// the index is past the snapshot; for example, with 3 cached icons, index 3 logs a warning
        /// and returns null. Otherwise it asks that original for a copy, which can still come back
        /// null.
        /// </summary>
        public PromoIconCopy GetIconCopyByIndex(int index)
        {
            if (index < 0)
            {
                LogError("request icon #", index, ": wrong index!");
                return null;
            }
            
            if (_iconOriginals == null)
            {
                Log("request icon #", index, ": no icons available!");
                return null;
            }
    		
    		if (index >= _iconOriginals.Count)
            {
                LogWarning("request icon #", index, ": can't get it, because there are ", _iconOriginals.Count, " icons available.");
                return null;
            }
            var icon = RequestIconCopy(_iconOriginals[index]);
            if (icon == null)
            {
                LogWarning("request icon #", index, ": icon is unavailable.");
            }
            else
            {
                Log("request icon #", index, ": successful delivery! App = ", icon.appTag, ".");
            }
    		   
            return icon;
        }

        /// <summary>
        /// Builds a fresh filtered list and copies every icon in it; unlike the index path, it
        /// leaves _iconOriginals unchanged.
        /// </summary>
        public List<PromoIconCopy> GetIconCopiesForCurrentLanguage()
        {
            GameObject uiContainer = AppState.instance.uiContainer;

            var iconCopies =  GetIconsForLanguage(AppState.instance.currentLang);
            if (_logSettings.processing.enabled)
            {
                StringBuilder _msgBuilder = new StringBuilder();
                _msgBuilder.Append("returning ").Append(iconCopies.Count).Append(" icon(s) for ").Append(AppState.instance.currentLang).Append(" language.");
                if (iconCopies.Count != 0)
                {
                    _msgBuilder.Append(" Here is the list of available apps: ");
                    foreach (var icon in iconCopies)
                    {
                        _msgBuilder.AppendLine().Append("     * ").Append(icon.appTag);
                    }
                }
                Log(_msgBuilder);
            }
            return iconCopies;
        }
        
        /// <summary>
        /// Asks every registered original in all languages to remove its copy; the originals
        /// themselves stay in the registry.
        /// </summary>
        public void RemoveAllActiveIcons()
        {
            Log("removing all active icons by request");
            foreach (var ic in _loadedIcons.Values)
            {
                foreach (var iconOrig in ic)
                {
                    if (iconOrig != null)
                    {
                        iconOrig.RemoveCopy();
                    }
                }
            }
        }

	    /// <summary>
	    /// Marks icons of every language other than the new current one as unused, then restarts
	    /// the delay coroutine. Because the restart uses the coroutine's name, several changes
	    /// within one delay lead to a single load, for whichever language is current when the delay
	    /// ends.
	    /// </summary>
	    public void ChangedLanguage()
	    {   
            Log("language change (to ", AppState.instance.currentLangStr, ") registered. Waiting ", _loadNewLangDelay, " to load promo for new language.");
            foreach (var icon in _loadedIcons)
            {
                if (icon.Key == AppState.instance.currentLang)
                {  continue; }

                foreach (var iconOrig in icon.Value)
                {
                    if (iconOrig != null)
                    {
                        iconOrig.MarkAsUnused();
                    }
                }
            }
            
            StopCoroutine("WaitingForLanguage");
            StartCoroutine("WaitingForLanguage");
	    }

        /// <summary>
        /// Adapts only the first PromoBannerCopy that FindObjectOfType returns, if any exists.
        /// </summary>
        public void RefreshActivePromoBanner()
        {
            PromoBannerCopy promoBannerCopy = FindObjectOfType<PromoBannerCopy>();
            if (promoBannerCopy != null)
            {
                promoBannerCopy.AdaptToScreenSize();
            }
        }

        public void RegisterInappPurchase(string productName)
        {
            GameObject uiContainer = AppState.instance.uiContainer;
            _inappBannerLoader.Run(productName);
        }

        public PromoBannerCopy GetInappBannerCopy()
        {
            GameObject uiContainer = AppState.instance.uiContainer;
            return _inappBannerLoader.RequestBanner();
        }

        #endregion

        #region Events

        /// <summary>
        /// Static events raised with this manager as sender, forwarded from the OpenUIViewPromo
        /// buttons of the copies handed out.
        /// </summary>
        public static event System.EventHandler<PromoItemEventArgs> IconClicked;
        public static event System.EventHandler<PromoItemEventArgs> BannerOpened;
        public static event System.EventHandler<PromoItemEventArgs> BannerClosed;

        #endregion

        #region Private Members

        /// <summary>
        /// For each language with a non-empty list, keeps only non-null originals whose appTag is
        /// still in the state controller's promo list for that language and calls Unload on the
        /// others. The list is rewritten in place, and languages left empty are only collected
        /// here, because removing dictionary keys while enumerating it would throw.
        /// </summary>
        private void CheckIconsList()
        {
            List<CyreDorUILang> unusedLangKeys = new List<CyreDorUILang>();
            foreach (var kvp in _loadedIcons)
            {
                if (kvp.Value != null)
                {
                    // Iterates over a copy because the list itself is cleared and refilled below.
                    var currLangIcons = new List<PromoIconOriginal>(kvp.Value);
                    List<PromoIconOriginal> checkedList = new List<PromoIconOriginal>();
                    // An empty list means loading is in progress, so the language is neither
                    // pruned nor queued for removal.
                    if (currLangIcons.Count == 0)
                    { continue; }

                    List<AppBundleInfo> availableApps = GlobalSingletonBehaviour<CrossPromoStateController>.instance.GetPromoAppList(kvp.Key);

                    foreach (var elem in currLangIcons)
                    {
                        if (elem == null)
                        { continue; }
                        if (availableApps.FindIndex(tagData => {return tagData.appTag == elem.appTag;}) == -1)
                        {
                            elem.Unload();
                            continue;
                        }

                        checkedList.Add(elem);
                    }

                    kvp.Value.Clear();
                    if (checkedList.Count != 0)
                    {
                        kvp.Value.AddRange(checkedList);
                    }
                    else
                    {
                        unusedLangKeys.Add(kvp.Key);
                    }
                }
            }

            foreach (var key in unusedLangKeys)
            {
                // A language is dropped, and the loader's data for it cleared, only if it is still
                // empty and its loader is not running.
                if (_loadedIcons.ContainsKey(key) 
                    && _loadedIcons[key].Count == 0
                    && !_crossLoader.IsLoaderRunning(key))
                {
                    _loadedIcons.Remove(key);
                    _crossLoader.ClearLangData(key);
                }
            }
        }
        
        /// <summary>
        /// Prunes the registry, then starts a download unless the language already has an entry.
        /// For example, with counts {none: 4} and no count for the requested language, it loads 4
        /// places; with no usable count, or a count of 0 or less, it logs an error and loads
        /// nothing.
        /// </summary>
        private void LoadPromoForLanguage(CyreDorUILang lang)
        {
            CheckIconsList();

            if (_loadedIcons.ContainsKey(lang))
            { return; }

            // Falls back to the count stored under CyreDorUILang.none when no count was set for
            // this language.
            CyreDorUILang sourceForPlaceCount = _numberOfPromosForLang.ContainsKey(lang) ? lang : CyreDorUILang.none;
            if ( !_numberOfPromosForLang.ContainsKey(sourceForPlaceCount) || _numberOfPromosForLang[sourceForPlaceCount] <= 0)
            {
                LogError("can not load promo for ", lang, " language - number of places is not specified!");
                return;
            }

            Log("start loading promo for ", lang, " language (",_numberOfPromosForLang[sourceForPlaceCount]," place(s)).");

            // The empty entry is added before the download starts, so a repeated call returns
            // early instead of starting a second download.
            _loadedIcons.Add(lang, new List<PromoIconOriginal>());
            _crossLoader.RunDownloader(lang, _numberOfPromosForLang[sourceForPlaceCount]);
        }

        /// <summary>
        /// Returns a new list, never the registry list itself. CheckIconsList can remove this
        /// language, so the key is checked again after pruning.
        /// </summary>
        private List<PromoIconOriginal> GetOriginalIconsForLanguage(CyreDorUILang lang)
        {
            if (_loadedIcons == null || !_loadedIcons.ContainsKey(lang))
            {
                return new List<PromoIconOriginal>();
            }
            
            CheckIconsList();

            if (!_loadedIcons.ContainsKey(lang)) 
            { return new List<PromoIconOriginal>(); }

            List<PromoIconOriginal> _availableIcons = new List<PromoIconOriginal>(_loadedIcons[lang]);
            List<AppBundleInfo> availableTags = GlobalSingletonBehaviour<CrossPromoStateController>.instance.GetPromoAppList(lang);

            //filtering
            _availableIcons.RemoveAll(loadedItem =>
                                  loadedItem == null 
                                  || !(loadedItem.isReady) 
                                  || availableTags.FindIndex(tagData => {return tagData.appTag == loadedItem.appTag;}) == -1
                                );

            //and sorting
            _availableIcons = _availableIcons.OrderBy(icon => availableTags.FindIndex(item => item.appTag == icon.appTag)).ToList();

            return _availableIcons;
        }

        /// <summary>
        /// Nulls and originals that refuse a copy are skipped, so the result can be shorter than
        /// the filtered originals.
        /// </summary>
        private List<PromoIconCopy> GetIconsForLanguage(CyreDorUILang lang)
        {
            List<PromoIconOriginal> _availableIconOriginals = GetOriginalIconsForLanguage(lang);
            List<PromoIconCopy> _availableIconCopies = new List<PromoIconCopy>();

            foreach (var origIcon in _availableIconOriginals)
            {
                if (origIcon == null) { continue; }

                PromoIconCopy copy = RequestIconCopy(origIcon);
                if (copy == null)
                { continue; }

                _availableIconCopies.Add(copy);
            }

            return _availableIconCopies;
        }

        /// <summary>
        /// Subscribes to the copy's OpenUIViewPromo button the first time that button is seen, so
        /// its clicks, banner events and destruction reach this manager.
        /// </summary>
        private PromoIconCopy RequestIconCopy(PromoIconOriginal iconOriginal)
        {
            if (iconOriginal == null)
            { return null; }

            PromoIconCopy promoIconCopy = iconOriginal.RequestCopy();
            if (promoIconCopy != null)
            {
                OpenUIViewPromo promoBtn = promoIconCopy.gameObject.GetComponentInChildren<OpenUIViewPromo>();
                if (promoBtn != null && !_iconSubscriptions.Contains(promoBtn))
                {
                    _iconSubscriptions.Add(promoBtn);
                    promoBtn.Clicked += OnIconClicked;
                    promoBtn.BannerOpened += OnBannerOpened;
                    promoBtn.BannerClosed += OnBannerClosed;
                    promoBtn.Destroyed += OnIconDestroyed;
                }
            }

            return promoIconCopy;
        }

        /// <summary>
        /// Creates the language entry if it is absent, for example after CheckIconsList removed it,
        /// and appends without checking for duplicates.
        /// </summary>
        private void AddIconToRegistry(PromoIconOriginal iconCtrlComp)
        {
            if (iconCtrlComp == null) { return; }
            
            if (!_loadedIcons.ContainsKey(iconCtrlComp.language))
            { _loadedIcons.Add( iconCtrlComp.language, new List<PromoIconOriginal>());}
            
            _loadedIcons[iconCtrlComp.language].Add(iconCtrlComp);
        }

        private void Log(params object[] text)
        {
            LogMessage(CrossLogger.MessageType.Info, text);
        }
        
        private void LogWarning(params object[] text)
        {
            LogMessage(CrossLogger.MessageType.Warning, text);
        }
        
        private void LogError(params object[] text)
        {
            LogMessage(CrossLogger.MessageType.Error, text);
        }

        /// <summary>
        /// All three log levels go through here, so nothing is logged while processing logging is
        /// disabled.
        /// </summary>
        private void LogMessage(CrossLogger.MessageType msgType, params object[] text)
        {
            if (!_logSettings.processing.enabled)
            { return; }
            CrossLogger.LogMsg(msgType, _logSettings.processing.messageColor,"CrossManager", text);
        }

        #region Callback

        private void OnIconClicked(object sender, PromoItemEventArgs args)
        {
            if (IconClicked != null)
            { IconClicked(this, args); }
        }

        private void OnBannerOpened(object sender, PromoItemEventArgs args)
        {
            if (BannerOpened != null)
            { BannerOpened(this, args); }
        }

        private void OnBannerClosed(object sender, PromoItemEventArgs args)
        {
            if (BannerClosed != null)
            { BannerClosed(this, args); }
        }

        /// <summary>
        /// Detaches all four handlers and forgets the destroyed button, so _iconSubscriptions does
        /// not keep references to destroyed buttons.
        /// </summary>
        private void OnIconDestroyed(object sender, PromoItemEventArgs args)
        {
            if (sender == null)
            { return; }

            OpenUIViewPromo promoBtn = sender as OpenUIViewPromo;
            if (promoBtn != null && _iconSubscriptions.Contains(promoBtn))
            {
                _iconSubscriptions.Remove(promoBtn);
                promoBtn.Clicked -= OnIconClicked;
                promoBtn.BannerOpened -= OnBannerOpened;
                promoBtn.BannerClosed -= OnBannerClosed;
                promoBtn.Destroyed -= OnIconDestroyed;
            }
        }

        #endregion Callback

        #region Coroutine

        /// <summary>
        /// Started and stopped by name from ChangedLanguage; it loads for whichever language is
        /// current once the delay ends.
        /// </summary>
        IEnumerator WaitingForLanguage()
        {
            yield return new WaitForSeconds(_loadNewLangDelay);
            LoadPromoForCurrentLanguage();
        }

        /// <summary>
        /// Runs as a coroutine. When a network is reachable, the WaitWhile condition waits at least
        /// one second and then for as long as the state controller still reports waitingForUpdate;
        /// offline, it does not wait.
        /// </summary>
        private IEnumerator Start()
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                var maxWaitTime = Time.time + 1;
                yield return new WaitWhile (() => GlobalSingletonBehaviour<CrossPromoStateController>.instance.waitingForUpdate 
                                                  || Time.time < maxWaitTime);
            }

            // Remote values are applied only if they parse as integers; for example, "load" set to
            // "5" makes the language-load delay 5 seconds, while a non-integer value leaves the
            // AppSettings default.
            if (RemoteSettings.HasKey(CPRemoteSettings.langLoadingDelaysKey))
            {
                var delays = CPRemoteSettings.ParseRemoteSettingsString(CPRemoteSettings.langLoadingDelaysKey);
                if (delays.ContainsKey("load"))
                {
                    int loadingDelay = 0;
                    if (int.TryParse(delays["load"], out loadingDelay))
                    { _loadNewLangDelay = loadingDelay; }
                }
                if (delays.ContainsKey("delete"))
                {
                    int deleteDelay = 0;
                    if (int.TryParse(delays["delete"], out deleteDelay))
                    { _unloadUnusedPromoDelay = deleteDelay; }
                }
            }

            _inappBannerLoader.Prewarm();
            CPBundleLoadingAnalytics.SendAnalyticsFromPreviousSession();

            // Only the first cache is changed. In debug builds with the remote delete flag set,
            // cached bundles are deleted instead of getting an expiration.
            if (Caching.cacheCount > 0)
            {
                if( Debug.isDebugBuild && RemoteSettings.GetBool(CPRemoteSettings.deleteCachedBundlesKey, false))
                {
                    CrossBundleManager.DeleteCachedBundles();
                }
                else
                {
                    var xCache = Caching.GetCacheAt(0);
                    if (xCache.valid)
                    {
                        // 604800 seconds equals 7 days (7 × 24 × 3600).
                        xCache.expirationDelay = 604800;
                    }
                }
            }
            initialized = true;

            Log("init");
        }

        #endregion

        #endregion

        #region Main Methods

        /// <summary>
        /// Resets the registry when the singleton wakes, and places this object's transform at a
        /// fixed far-off position with unit scale and no rotation.
        /// </summary>
        protected override void DoAwake()
        {
            _loadedIcons = new Dictionary<CyreDorUILang, List<PromoIconOriginal>>();

            transform.position = new Vector3(-10000, -10000, 10000);
            transform.localScale = Vector3.one;
            transform.rotation = Quaternion.identity;
        }
        
        #endregion
    }
}
