/*
 * Project-wide settings object created through MgUnityHelper.CreateFromResources. It holds a
 * default set of per-platform options plus optional overrides keyed by platform.
 * activePlatformSettings picks the entry for the running platform or the default set, and
 * GetAssetNameToActivePlatform builds platform- and store-specific asset names from it. Each
 * PrjPlatformSettings holds the store, package flags and debug switches as hidden serialized
 * fields shown through inspector properties. Its inspector buttons delete cached cross-promotion
 * files and bundles and log the result.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FullInspector;
using RENNOVIA.Services;
using RENNOVIA.Services.CrossPromotion;
using RENNOVIA.Services.DynamicLinks;

public class PrjSettings : BaseScriptableObject<FullSerializerSerializer> {

    const string assetName = "PrjSettings";
    /// <summary>
    /// subPath and assetName together locate the asset that instance asks CreateFromResources for.
    /// </summary>
    const string subPath = "Settings/";

    #region Static Methods

	static PrjSettings _instance;

    /// <summary>
    /// Created lazily on first access, with no locking.
    /// </summary>
    public static PrjSettings instance
	{
		get {
			// If loading throws, an instance made by CreateInstance, holding field defaults, is
			// cached instead, so callers get an object rather than an exception and later accesses
			// do not retry. If the load returns null without throwing, the next access tries
			// again.
			try {
				if (_instance == null) {
					_instance = MgUnityHelper.CreateFromResources<PrjSettings>(subPath, assetName);
				}
			}
			catch
			{
				_instance = PrjSettings.CreateInstance<PrjSettings>();
			}

			return _instance;
		}
	}

    public static string GetAssetNameToActivePlatform(string assetName)
    {
        // Reading instance here can trigger the load; for example, asset name Icons with platform
        // and store strings P and S gives Icons_P_S.
        CyreDorStore store = instance.activePlatformSettings.appStore;
        return string.Concat(assetName, "_", MgUnityHelper.platform.ConvertToString(), "_", store.ConvertToString());
    }

    #endregion

    /// <summary>
    /// Used for every platform that has no entry of its own in _platformSettings.
    /// </summary>
    [SerializeField]
    [InspectorMargin(16)]
    [InspectorHidePrimary]
    [InspectorOrder(0.05)]
    PrjPlatformSettings _defaultSettings = new PrjPlatformSettings();

    [NotSerialized]
    [ShowInInspector]
    [InspectorOrder(1.01)]
    public string rennoviaVersion
    {
        get { return "1.3.1"; }
    }

    [SerializeField]
    [InspectorHidePrimary]
    [InspectorOrder(1)]
    CyreDorBrand _brand = CyreDorBrand.MAGE;
    [InspectorOrder(1.1)]
    [ShowInInspector]
    public CyreDorBrand brand
    {
        get { return _brand; }
        // The setter is private, so brand changes only through the serialized _brand field.
        private set { _brand = value; }
    }

    [NotSerialized]
    [ShowInInspector]
    [InspectorOrder(1.2)]
    public CyreDorPlatform activeRuntimePlatform{
        // Not serialized: it reports whatever platform MgUnityHelper returns at the moment it is
        // read.
        get { return MgUnityHelper.platform; }
    }

    [ShowInInspector]
    [InspectorOrder(2.1)]
    [InspectorHeader("Platform dependency settings")]
    [InspectorMargin(16)]
    [InspectorDivider]

    public PrjPlatformSettings activePlatformSettings{
        // Looks up the current platform. If it has no entry, or _platformSettings is still
        // null, this getter falls back to _defaultSettings.
        get {
            CyreDorPlatform platform = MgUnityHelper.platform;
            PrjPlatformSettings settings;
            if (_platformSettings != null && _platformSettings.TryGetValue(platform, out settings))
                return settings;
            return _defaultSettings;
        }
        // The private setter writes the entry for the current platform only.
        private set {
            CyreDorPlatform key = MgUnityHelper.platform;
            _platformSettings.SafeSet<CyreDorPlatform, PrjPlatformSettings>(key, value);
        }
    }

    /// <summary>
    /// Keyed by platform, so each platform has at most one override.
    /// </summary>
    [SerializeField]
    [InspectorHidePrimary]
    [InspectorOrder(2)]
    Dictionary<CyreDorPlatform, PrjPlatformSettings> _platformSettings = null;

    /// <summary>
    /// Serializable so the same type can be stored both as _defaultSettings and as dictionary
    /// values.
    /// </summary>
    [Serializable]
    public class PrjPlatformSettings {

        /// <summary>
        /// MemberwiseClone copies each field one level deep, and the bool flags are copied by
        /// value.
        /// </summary>
        public PrjPlatformSettings ShallowCopy() {
            return (PrjPlatformSettings)this.MemberwiseClone();
        }

        [ShowInInspector]
        [InspectorOrder(1.1)]
        public CyreDorStore appStore{ 
            get { return _appStore; } 
            set { _appStore = value; } 
        }

        [SerializeField]
        [InspectorHidePrimary]
        [InspectorOrder(1)]
        CyreDorStore _appStore = CyreDorStore.std;

        /// <summary>
        /// Each flag pairs a hidden serialized field with a ShowInInspector property; where the
        /// setter is private, code outside this class can only read the value.
        /// </summary>
        [SerializeField]
        [InspectorOrder(3.1)]
        [InspectorHeader("Mage packages")]
        [InspectorMargin(8)]
        [InspectorHidePrimary]
        bool _usingPush;
        [ShowInInspector]
        [InspectorOrder(3.11)]
        public bool usingPush{ 
            get { return _usingPush; } 
            private set { _usingPush = value; } 
        }


        [SerializeField]
        [InspectorOrder(3.2)]
        [InspectorHidePrimary]
        bool _usingAds;

        [ShowInInspector]
        [InspectorTooltip("MAGE_ADS - On/off Ads")]
        [InspectorOrder(3.21)]
        public bool usingAds{ 
            get { return _usingAds; } 
            private set { _usingAds = value; } 
        }

        [SerializeField]
        [InspectorOrder(6.1)]
        [InspectorHidePrimary]
        bool _usingIAP;
        [ShowInInspector]
        [InspectorName("using IAP")]
        [InspectorOrder(6.11)]
        [InspectorMargin(8)]
        [InspectorHeader("3rd party packages")]
        public bool usingIAP{ 
            get { return _usingIAP; } 
            private set { _usingIAP = value; }
        }

        /// <summary>
        /// PlayMaker, Anima 2d and Uni 2d default to on in a new settings object, while the other
        /// package flags default to off.
        /// </summary>
        [SerializeField]
        [InspectorHidePrimary]
        [InspectorOrder(6.2)]
        bool _usingPlayMaker = true;

        [ShowInInspector]
        [InspectorName("using Play Maker")]
        [InspectorOrder(6.21)]
        public bool usingPlayMaker{ 
            get { return _usingPlayMaker; } 
            private set { _usingPlayMaker = value; }
        }

        [SerializeField]
        [InspectorHidePrimary]
        [InspectorOrder(6.3)]
        bool _usingAnima2d = true;

        [ShowInInspector]
        [InspectorName("using Anima 2d")]
        [InspectorOrder(6.31)]
        public bool usingAnima2d{ 
            get { return _usingAnima2d; } 
            private set { _usingAnima2d = value; }
        }

        [SerializeField]
        [InspectorHidePrimary]
        [InspectorOrder(6.4)]
        bool _usingUni2d = true;

        [ShowInInspector]
        [InspectorName("using Uni 2d")]
        [InspectorOrder(6.41)]
        public bool usingUni2d{ 
            get { return _usingUni2d; } 
            private set { _usingUni2d = value; }
        }

        [SerializeField]
        [InspectorHidePrimary]
        [InspectorOrder(6.5)]
        bool _usingGalleryScreenshot;

        [ShowInInspector]
        [InspectorOrder(6.51)]
        public bool usingGalleryScreenshot{ 
            get { return _usingGalleryScreenshot; } 
            private set { _usingGalleryScreenshot = value; }
        }

        [SerializeField]
        [InspectorHidePrimary]
        [InspectorOrder(6.7)]
        bool _usingFBA;

        [InspectorOrder(6.71)]
        [InspectorName("using FireBase Analytics")]
        [ShowInInspector]
        public bool usingFBA{ 
            get { return _usingFBA; } 
            set { _usingFBA = value; }
        }

        [SerializeField]
        [InspectorHidePrimary]
        [InspectorOrder(6.8)]
        bool _usingFBDL;

        [InspectorOrder(6.81)]
        [InspectorName("using FireBase Dynamic Links")]
        [ShowInInspector]
        public bool usingFBDL{
            get { return _usingFBDL; }
            set { _usingFBDL = value; }
        }

        [SerializeField]
        [InspectorHidePrimary]
        [InspectorOrder(6.9)]
        bool _usingYAP;

        [InspectorOrder(6.91)]
        [InspectorName("using AppMetrika")]
        [ShowInInspector]
        public bool usingYAM{
            // usingYAM reads and writes the field _usingYAP.
            get { return _usingYAP; }
            set { _usingYAP = value; }
        }

        [InspectorOrder(20.1)]
        [InspectorHeader("Debug settings")]
        [InspectorMargin(8)]
        [InspectorHidePrimary]
        [SerializeField]
        bool _mageDebug;
        [InspectorOrder(20.11)]
        [ShowInInspector]
        [InspectorTooltip("MAGE_DEBUG - расширенный вывод сообщений в консоль")]
        public bool mageDebug{
            get { return _mageDebug; }
            private set { _mageDebug = value; }
        }

        [InspectorOrder(20.2)]
        [InspectorHidePrimary]
        [SerializeField]
        bool _iapDebug;
        [InspectorOrder(20.21)]
        [ShowInInspector]
        [InspectorName("IAP Debug")]
        [InspectorTooltip("MAGE_IAP_DEBUG - тестовый режим для проверки IAP")]
        public bool iapDebug{
            get { return _iapDebug; }
            private set { _iapDebug = value; }
        }

        [InspectorOrder(20.4)]
        [InspectorHidePrimary]
        [SerializeField]
        bool _pushDebug;
        [InspectorOrder(20.41)]
        [ShowInInspector]
        [InspectorTooltip("MAGE_PUSH_DEBUG - тестовый режим для проверки push notification")]
        public bool pushDebug{
            get { return _pushDebug; }
            private set { _pushDebug = value; }
        }

        [InspectorOrder(20.5)]
        [InspectorHidePrimary]
        [SerializeField]
        bool _fileStorageDebug;
        [InspectorOrder(20.51)]
        [ShowInInspector]
        [InspectorTooltip("MAGE_FS_DEBUG - тестовый режим для проверки file starage")]
        public bool fileStorageDebug{
            get { return _fileStorageDebug; }
            private set { _fileStorageDebug = value; }
        }

        [InspectorOrder(20.6)]
        [InspectorHidePrimary]
        [SerializeField]
        bool _tvDebug;
        [InspectorOrder(20.61)]
        [ShowInInspector]
        [InspectorName("TV Debug")]
        [InspectorTooltip("MAGE_TV_DEBUG - test mode for TV")]
        public bool tvDebug{
            get { return _tvDebug; }
            private set { _tvDebug = value; }
        }

        [InspectorOrder(20.72)]
        [InspectorHidePrimary]
        [SerializeField]
        bool _prefsDebug;
        [InspectorOrder(20.73)]
        [ShowInInspector]
        [InspectorName("Prefs Debug")]
        [InspectorMargin(4)]
        [InspectorTooltip("MAGE_PREFS_DEBUG - test mode for local prefs")]
        public bool prefsDebug{
            get { return _prefsDebug; }
            private set { _prefsDebug = value; }
        }

        [InspectorOrder(20.73)]
        [InspectorHidePrimary]
        [SerializeField]
        bool _analyticsDebug;
        [InspectorOrder(20.73)]
        [ShowInInspector]
        [InspectorName("Analytics Debug")]
        [InspectorMargin(4)]
        [InspectorTooltip("Log analytics. Works only in debug build.")]
        public bool analyticsDebug{
            get { return _analyticsDebug; }
            private set { _analyticsDebug = value; }
        }

        [ShowInInspector]
        [InspectorOrder(20.8)]
        [InspectorName("CP Debug")]
        [InspectorTooltip("Test tools for cross promo")]
        [InspectorMargin(4)]
        public bool cpDebug;

        [InspectorButton]
        [InspectorOrder(20.81)]
        [InspectorName("Delete appsidentifiersstate.json")]
        [InspectorTooltip("Удалить загруженный с сервера файл")]
        [InspectorShowIf("cpDebug")]
        public void DeleteAppsIdentifiersState() {
            // Each of these buttons passes the local path of one cached state file to DeleteFile.
            DeleteFile(AppsIdentifiersState.localUri);
        }

        [InspectorOrder(20.82)]
        [InspectorShowIf("cpDebug")]
        [InspectorButton]
        [InspectorName("Delete appscountriesstate.json")]
        [InspectorTooltip("Удалить загруженный с сервера файл")]
        public void DeleteAppsCountriesState() {
            DeleteFile(AppsCountriesState.localUri);
        }

        [InspectorOrder(20.83)]
        [InspectorShowIf("cpDebug")]
        [InspectorButton]
        [InspectorName("Delete crosspromostate.json")]
        [InspectorTooltip("Удалить загруженный с сервера файл для текущего стора")]
        public void DeleteCrossPromoState() {
            DeleteFile(CrossPromoState.localUri);
        }

        [InspectorOrder(20.9)]
        [InspectorName("Delete cp bundles")]
        [InspectorTooltip("Удалить загруженные с сервера бандлы для текущего стора")]
        [InspectorShowIf("cpDebug")]
        [InspectorButton]
        public void DeleteCPBundles() {
            // Bundle deletion goes to CrossBundleManager and does not pass through DeleteFile's
            // logging.
            CrossBundleManager.DeleteCachedBundles(); 
        }

        void DeleteFile(string path) {
            // The log tag is the outer class's assetName constant, so these messages are tagged
            // PrjSettings.
            string tag = assetName;
            try
            {
                // A missing file is logged as info, not as an error; only an exception from the
                // check or the delete, such as an IO or permission failure, is logged as an error
                // along with its message and the path.
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                    CrossLogger.LogInfoMsg(tag, "Deleted file at ", path, ".");
                }
                else
                {
                    CrossLogger.LogInfoMsg(tag, "No file to delete at ", path, "."); 
                }
            }
            catch (System.Exception e)
            {
                CrossLogger.LogErrorMsg(tag, "Failed to delete file:", e.Message, ". Path = ", path, ".");
            }
        }
    }
}
