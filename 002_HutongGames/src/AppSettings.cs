/*
 * Holds the application's configuration as one ScriptableObject asset, loaded lazily from
 * Resources under a platform-specific name and reached through the static instance property. Most
 * identity values, such as product name, bundle version, bundle id parts, Google keys and the
 * split-binary flag, are stored per edition in dictionaries keyed by CyreDorType and resolved
 * through the edition held in appInfo. Bundle identifiers, app ids, URL schemes and the full and
 * lite app ids are all derived from a prefix plus a short id for one edition. Nested serializable
 * groups hold the scene, push, analytics, storage, Firebase, purchase, cross-promotion logging, UI
 * and effect settings. FullInspector attributes arrange all of these in the editor.
 */
using DG.Tweening;
using FullInspector;
using Mage.Effects;
using RENNOVIA;
using RENNOVIA.FileStorage;
using RENNOVIA.Services.CrossPromotion;
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// FullInspector's FullSerializer serializes this asset, which lets the Dictionary fields below be
/// stored; Unity's own serializer does not store dictionaries.
/// </summary>
public class AppSettings : FullInspector.BaseScriptableObject<FullInspector.FullSerializerSerializer> {
    [InspectorOrder(1)]
    [InspectorCategory("App Info")]
    [InspectorHeader("Параметры Application")]
    [InspectorMargin(16)]
    [ShowInInspector]
    public AppInformation appInfo;

    #region singleton init

    /// <summary>
    /// путь к конфигурационным файлам
    /// </summary>
    private const string appConfigFolderPath = "Assets/AppConfig/";

    private const string assetName = "AppSettings";
    private const string subPath = "Settings/";
    private const string bundleVersionPattern = @"^([\d\.]+)$";

    /// <summary>
    /// Cached singleton; filled on first access to instance and kept for the rest of the session.
    /// </summary>
    private static AppSettings _instance;

    private PrjSettings.PrjPlatformSettings _prjActivePlatformSettings;

    /// <summary>
    /// имя asset файла c учетом платформы: AppSettings_Android или AppSettings_iOS.
    /// </summary>
    /// <value>The name of the asset full.</value>
    public static string assetFullName {
        // Asset base name "AppSettings" is passed to PrjSettings, which picks the
        // platform-specific file name that instance then loads.
        get { return PrjSettings.GetAssetNameToActivePlatform(assetName); }
    }

    /// <summary>
    /// возможный суффикс к файлу: Android или iOS
    /// </summary>
    /// <value>The name of the asset name suffix.</value>
    private static string assetNameSuffix {
        get { return PrjSettings.GetAssetNameToActivePlatform(string.Empty); }
    }

    public static AppSettings instance {
        get {
            try {
                // Unity's overloaded == also treats a destroyed asset as null, so a destroyed
                // instance is reloaded here instead of being returned.
                if (_instance == null) {
                    // Loads "Settings/" plus the platform asset name with the ".asset" extension;
                    // if this returns null without throwing, null is returned and the load is
                    // tried again on the next access.
                    _instance = MgUnityHelper.CreateFromResources<AppSettings>(subPath, assetFullName, ".asset");
                }
            } catch {
                // Any exception while loading falls back to a fresh, unconfigured instance;
                // because it is cached, later accesses keep getting it and loading is not retried.
                _instance = CreateInstance<AppSettings>();
            }

            return _instance;
        }
    }

    #endregion singleton init

    #region App Profile

    #region App Info Nested

    /// <summary>
    /// Identity of the app for the active edition; each per-edition value sits in a dictionary
    /// keyed by CyreDorType and is read or written through _activeAppType.
    /// </summary>
    [Serializable]
    public class AppInformation {

        #region App properties

        /// <summary>
        /// Product name per edition; created empty on first use by the productName accessors.
        /// </summary>
        [SerializeField]
        [InspectorOrder(1.1)]
        [InspectorHidePrimary]
        private Dictionary<CyreDorType, string> _productNames;

        [ShowInInspector]
        [InspectorOrder(1.1)]
        public string companyName {
            get { return "Example Company"; }
        }

        [ShowInInspector]
        [InspectorOrder(1.11)]
        public string productName {
            get {
                if (_productNames == null) {
                    _productNames = new Dictionary<CyreDorType, string>();
                }

                // Reads the entry for the active edition through SafeGet, passing "dummy" as the
                // fallback.
                return _productNames.SafeGet(_activeAppType, "dummy");
            }
            set {
                if (_productNames == null) {
                    _productNames = new Dictionary<CyreDorType, string>();
                }

                // Writes only the active edition's entry; entries for other editions keep their
                // values.
                _productNames.SafeSet(_activeAppType, value);
            }
        }

        [InspectorMargin(12)]
        [InspectorOrder(1.21)]
        [ShowInInspector]
        public CyreDorType activeAppType {
            get { return _activeAppType; }
            private set {
                _activeAppType = value;
            }
        }

        /// <summary>
        /// Edition key used by every per-edition accessor in AppInformation; it defaults to paid,
        /// so an asset that never set it resolves paid entries.
        /// </summary>
        [SerializeField]
        [InspectorOrder(1.2)]
        [InspectorHidePrimary]
        private CyreDorType _activeAppType = CyreDorType.paid;

        #endregion App properties

        #region Bundle Version

        [SerializeField]
        [InspectorOrder(1.3)]
        [InspectorHidePrimary]
        private Dictionary<CyreDorType, string> _bundleVersions;

        private System.Version GetVersion(string ver) {
            return MgCommonUtils.GetAppVersion(ver);
        }

        private int GetBundleCode(System.Version version) {
            return MgCommonUtils.GetAppBundleCode(version);
        }

        /// <summary>
        /// Converts the stored version string to System.Version through MgCommonUtils.GetAppVersion
        /// and then to an asset bundle code through MgCommonUtils.GetAssetBundleCode.
        /// </summary>
        public int assetBundleCode {
            get {
                if (_bundleVersions == null) {
                    _bundleVersions = new Dictionary<CyreDorType, string>();
                }

                System.Version v = GetVersion(_bundleVersions.SafeGet(_activeAppType, "1.0.0.0"));

                return MgCommonUtils.GetAssetBundleCode(v);
            }
        }

        [ShowInInspector]
        [InspectorOrder(1.31)]
        public string bundleVersion {
            get {
                if (_bundleVersions == null) {
                    _bundleVersions = new Dictionary<CyreDorType, string>();
                }

                return _bundleVersions.SafeGet(_activeAppType, "1.0.0.0");
            }
            // Parses the new value before storing it, so whatever GetAppVersion makes of the input
            // is what gets saved.
            private set {
                if (_bundleVersions == null) {
                    _bundleVersions = new Dictionary<CyreDorType, string>();
                }

                System.Version version = GetVersion(value);

                // System.Version.ToString(4) throws when build or revision is undefined, so this
                // depends on GetAppVersion returning all four components; the stored string is
                // then always major.minor.build.revision.
                string strDbgVer = version.ToString(4);

                _bundleVersions.SafeSet(_activeAppType, strDbgVer);
            }
        }

        /// <summary>
        /// Goes through the bundleVersion setter, so the same parsing and four-part formatting
        /// apply to every version set from outside.
        /// </summary>
        public void UpdateBuildVersion(string newVersion, bool updatePlayerSetings = true) {
            bundleVersion = newVersion;
        }

        #endregion Bundle Version

        #region Bundle Id and Url Scheme

        [SerializeField]
        [InspectorOrder(2.1)]
        [InspectorHidePrimary]
        private bool _prerenderedIcon = true;

        [InspectorDivider]
        [InspectorMargin(12)]
        [InspectorOrder(2.11)]
        [ShowInInspector]
        public bool prerenderedIcon {
            get { return _prerenderedIcon; }
            private set { _prerenderedIcon = value; }
        }

        [SerializeField]
        [InspectorOrder(2.3)]
        [InspectorHidePrimary]
        private Dictionary<CyreDorType, string> _shortBundleIds;

        /// <summary>
        /// Проверка для инициализации _shortBundleIds
        /// </summary>
        private void __InitShortBundlesId() {
            // Replaces the dictionary with entries for free, freemium and paid, each built from
            // "dummy" plus the edition's string; callers invoke it only when the field is null.
            _shortBundleIds = new Dictionary<CyreDorType, string> {
                    { CyreDorType.freemium, "dummy" + CyreDorType.freemium.ConvertToString()},
                    { CyreDorType.paid, "dummy" + CyreDorType.paid.ConvertToString()},
                    { CyreDorType.free, "dummy" + CyreDorType.free.ConvertToString()}
                };
        }

        /// <summary>
        /// Reads the active edition's short id straight through the indexer, so the dictionary must
        /// already exist and contain that edition; unlike the lite and full accessors below, it
        /// does not create defaults.
        /// </summary>
        [InspectorOrder(2.31)]
        [InspectorDivider]
        [InspectorMargin(8)]
        [ShowInInspector]
        public string shortBundleId {
            get {
                return _shortBundleIds[_activeAppType];
            }
            private set {
                _shortBundleIds[_activeAppType] = value;
            }
        }

        [SerializeField]
        [InspectorOrder(2.35)]
        [InspectorHidePrimary]
        private Dictionary<CyreDorType, string> _prefixBundleId;

        /// <summary>
        /// Prefix for the active edition; like shortBundleId it indexes directly and needs the
        /// entry to exist.
        /// </summary>
        [ShowInInspector]
        [InspectorOrder(2.36)]
        public string prefixBundleId {
            get {
                return _prefixBundleId[activeAppType];
            }
            private set {
                _prefixBundleId[activeAppType] = value;
            }
        }

        /// <summary>
        /// Prefix for any edition; GetBundleIdentifier uses this for all its results, so every
        /// edition it is asked for needs a prefix entry.
        /// </summary>
        public string GetPrefixBundleId(CyreDorType appType) {
            return _prefixBundleId[appType];
        }

        /// <summary>
        /// Lower-cases with the invariant culture, so the result does not depend on the device
        /// locale.
        /// </summary>
        public string GetLowerInvariantPrefixBundleId() {
            return _prefixBundleId[activeAppType].ToLowerInvariant();
        }

        [InspectorDivider]
        [InspectorHeader("Application Bundle Identifier:")]
        [InspectorIndent]
        [InspectorMargin(12)]
        [InspectorOrder(2.4)]
        [InspectorTooltip("!C BundleIdentifier = prefixBundleId + shortBundleId")]
        [NotSerialized]
        [ShowInInspector]
        public string bundleIdentifier {
            get {
                string id = shortBundleId;
                // Joins prefix and short id with a dot, or uses a wildcard when the short id is
                // empty: prefix "com.sample" with short id "game" gives "com.sample.game", and
                // with an empty short id gives "com.sample.*".
                id = string.IsNullOrEmpty(id) ? (prefixBundleId + ".*") : (prefixBundleId + "." + id);
                return id;
            }
        }

        [SerializeField]
        [InspectorOrder(2.42)]
        [InspectorHidePrimary]
        private string _appTag;

        /// <summary>
        /// Shown with the app tag header; the value can only change through UpdateAppTag.
        /// </summary>
        [InspectorHeader("Application tag")]
        [InspectorIndent]
        [InspectorOrder(2.425)]
        [NotSerialized]
        [ShowInInspector]
        public string appTag {
            get { return _appTag; }
            private set { _appTag = value; }
        }

        /// <summary>
        /// Write-once: empty input is ignored and an already set tag is kept, so calling with "a"
        /// and then "b" leaves "a".
        /// </summary>
        public void UpdateAppTag(string tag) {
            if (string.IsNullOrEmpty(tag)) {
                return;
            }

            if (!string.IsNullOrEmpty(_appTag)) {
                return;
            }

            _appTag = tag;
        }

        /// <summary>
        /// Same composition as bundleIdentifier but for any edition; with no short id dictionary at
        /// all, the result is the wildcard form for that edition's prefix.
        /// </summary>
        public string GetBundleIdentifier(CyreDorType appType) {
            if (_shortBundleIds == null) {
                return GetPrefixBundleId(appType) + ".*";
            } else {
                string id = _shortBundleIds.SafeGet(appType, string.Empty);
                // string.Empty is passed as SafeGet's fallback, and any empty result yields the
                // wildcard form.
                return string.IsNullOrEmpty(id) ? (GetPrefixBundleId(appType) + ".*") : (GetPrefixBundleId(appType) + "." + id);
            }
        }

        [SerializeField]
        [InspectorOrder(3.1)]
        [InspectorHidePrimary]
        private Dictionary<CyreDorType, string> _appIds;

        /// <summary>
        /// The app id is the full bundle identifier of the active edition; the empty setter
        /// discards any assignment.
        /// </summary>
        [InspectorOrder(3.11)]
        [InspectorDivider]
        [InspectorHeader("Application ID:")]
        [InspectorIndent]
        [InspectorMargin(12)]
        [InspectorTooltip("App ID приложения используется при поиске в AppStore, etc.")]
        [ShowInInspector]
        public string appId {
            get { return bundleIdentifier; }
            private set {}
        }

        /// <summary>
        /// The URL scheme is the same string as appId, and so the same as bundleIdentifier.
        /// </summary>
        public string appUrlScheme {
            get { return appId; }
        }

        private string _activeAppTypeStr;

        /// <summary>
        /// Computed once from _activeAppType and kept; the activeAppType setter does not reset it,
        /// so the string reflects the edition at first read.
        /// </summary>
        public string activeAppTypeStr {
            get {
                if (_activeAppTypeStr == null) {
                    _activeAppTypeStr = _activeAppType.ConvertToString();
                }

                return _activeAppTypeStr;
            }
        }

        #endregion Bundle Id and Url Scheme

        #region Full bundle and Url Sceme

        /// <summary>
        /// When true, the full version is always the paid edition; when false, a freemium app
        /// counts as its own full version.
        /// </summary>
        [SerializeField]
        [InspectorOrder(3.15)]
        [InspectorHidePrimary]
        private bool _usingLiteFullModel = true;

        [InspectorIndent]
        [InspectorOrder(3.16)]
        [InspectorMargin(12)]
        [InspectorName("Using Lite-Full Model")]
        [InspectorDivider]
        [ShowInInspector]
        public bool usingLiteFullModel {
            get { return _usingLiteFullModel; }
            private set {
                _usingLiteFullModel = value;
            }
        }

        [InspectorIndent]
        [InspectorMargin(12)]
        [InspectorOrder(3.2)]
        [InspectorShowIf("usingLiteFullModel")]
        [InspectorComment(CommentType.Warning, "App ID полной версии приложения!")]
        [InspectorTooltip("Используется в Lite версии: GetFullVersion, etc.!")]
        [ShowInInspector]
        public string fullVersionAppId {
            // Picks which edition's identifier is the full version: the paid one when the
            // lite-full model is on or the active edition is not freemium; the freemium one only
            // when the model is off and the active edition is freemium.
            get { return ((usingLiteFullModel || activeAppType != CyreDorType.freemium) ? GetBundleIdentifier(CyreDorType.paid) : GetBundleIdentifier(CyreDorType.freemium)); }
            private set {}
        }

        /// <summary>
        /// Always builds the store URI from the paid edition's identifier, whatever the active
        /// edition or the lite-full setting.
        /// </summary>
        public string GetFullVersionUri() {
            string bundId = string.Empty;
            bundId = GetBundleIdentifier(CyreDorType.paid);

            return MgCommonUtils.GetAppStoreUriWithoutRef(bundId);
        }

        [InspectorIndent]
        [InspectorMargin(12)]
        [InspectorOrder(3.21)]
        [InspectorShowIf("usingLiteFullModel")]
        [InspectorComment(CommentType.Warning, "App ID лайт версии приложения!")]
        [ShowInInspector]
        public string liteVersionAppId {
            // A freemium app names its own identifier as the lite version; every other edition
            // names the free edition's identifier.
            get { return ((activeAppType != CyreDorType.freemium) ? GetBundleIdentifier(CyreDorType.free) : GetBundleIdentifier(CyreDorType.freemium)); }
            private set {}
        }

        /// <summary>
        /// Not serialized, so every loaded asset starts empty and fills this from fullVersionAppId
        /// on first read.
        /// </summary>
        [NonSerialized]
        private string _fullVersionAppUrlScheme = string.Empty;

        [NotSerialized]
        public string fullVersionAppUrlScheme {
            get {
                // Filled once from fullVersionAppId; because only an empty value is refilled,
                // later changes to the edition or lite-full flag do not reach an already cached
                // scheme.
                if (string.IsNullOrEmpty(_fullVersionAppUrlScheme)) {
                    _fullVersionAppUrlScheme = fullVersionAppId;
                }
                return _fullVersionAppUrlScheme;
            }
        }

        /// <summary>
        /// Returns the cached full-version scheme, which is a bundle identifier and not a full URL.
        /// </summary>
        public string GetFullVersionAppUrl() {
            return fullVersionAppUrlScheme;
        }

        public string fullVersionShortBundleId {
            get {
                // Unlike shortBundleId, this creates the placeholder short ids when none were
                // deserialized, so it never indexes a null dictionary.
                if (_shortBundleIds == null) {
                    __InitShortBundlesId();
                }

                // This condition matches fullVersionAppId: here freemium is returned only
                // when lite/full is off and the active edition is freemium.
                return ((!_usingLiteFullModel && _activeAppType == CyreDorType.freemium) ? _shortBundleIds[CyreDorType.freemium] : _shortBundleIds[CyreDorType.paid]);
            }
        }

        public string liteVersionShortBundleId {
            get {
                if (_shortBundleIds == null) {
                    __InitShortBundlesId();
                }

                // Same edition choice as liteVersionAppId, but returns only the short id part.
                return ((_activeAppType != CyreDorType.freemium) ? _shortBundleIds[CyreDorType.free] : _shortBundleIds[CyreDorType.freemium]);
            }
        }

        /// <summary>
        /// Short id for any edition, creating the placeholder dictionary first when none exists.
        /// </summary>
        private string GetShortBundleId(CyreDorType appType) {
            if (_shortBundleIds == null) {
                __InitShortBundlesId();
            }

            return _shortBundleIds[appType];
        }

        /// <summary>
        /// Проверка что это приложение
        /// </summary>
        /// <param name="shortBundleId">Short bundle identifier.</param>
        public bool IsCurrentAppProduct(string shortBundleId) {
            // Creates placeholder ids when none exist; a deserialized dictionary that lacks any of
            // the free, freemium or paid keys makes the lookups below throw KeyNotFoundException.
            if (_shortBundleIds == null) {
                __InitShortBundlesId();
            }

            // String == is an ordinal, case-sensitive comparison; the argument matches when it
            // equals the short id of any of the three editions.
            if (_shortBundleIds[CyreDorType.free] == shortBundleId) {
                return true;
            }

            if (_shortBundleIds[CyreDorType.freemium] == shortBundleId) {
                return true;
            }

            if (_shortBundleIds[CyreDorType.paid] == shortBundleId) {
                return true;
            }

            return false;
        }

        #endregion Full bundle and Url Sceme

        #region Android

        /// <summary>
        /// Always true, so every field gated by InspectorShowIf("isAndroid") is always shown.
        /// </summary>
        [NotSerialized]
        public bool isAndroid {
            get { return true; }
        }

        /// <summary>
        /// Google values are stored per edition, and their accessors index the dictionaries
        /// directly, so each used edition needs an entry.
        /// </summary>
        [SerializeField]
        [InspectorHidePrimary]
        private Dictionary<CyreDorType, string> _googleProjectNumber;

        /// <summary>
        /// Project number from the Google cloud service
        /// </summary>
        [InspectorShowIf("isAndroid")]
        [InspectorTooltip("Project number from the Google cloud service")]
        [InspectorDisabled]
        [InspectorDivider]
        [InspectorOrder(7.1)]
        [InspectorMargin(12)]
        [ShowInInspector]
        public string googleProjectNumber {
            get {
                // Needs the dictionary and the active edition's key present; there is no lazy
                // creation or fallback here, and googlePublicKey below follows the same rule.
                return _googleProjectNumber[_activeAppType];
            }
            private set {
                _googleProjectNumber[_activeAppType] = value;
            }
        }

        [SerializeField]
        [InspectorHidePrimary]
        private Dictionary<CyreDorType, string> _googlePublicKey;

        /// <summary>
        /// public key from the Android developer portal
        /// </summary>
        [InspectorShowIf("isAndroid")]
        [InspectorTooltip("public key from the Android developer portal")]
        [InspectorDisabled]
        [InspectorOrder(7.2)]
        [ShowInInspector]
        public string googlePublicKey {
            get {
                return _googlePublicKey[_activeAppType];
            }
            private set {
                _googlePublicKey[_activeAppType] = value;
            }
        }

        [SerializeField]
        [InspectorHidePrimary]
        private Dictionary<CyreDorType, bool> _splitBinary;

        [InspectorShowIf("isAndroid")]
        [InspectorOrder(7.5)]
        [InspectorMargin(10)]
        [InspectorHeader("APK Expansion")]
        [ShowInInspector]
        public bool splitBinary {
            // Both accessors create the dictionary through DefValueForEnumKey(false) when it is
            // null; the read passes false as the SafeGet fallback.
            get {
                if (_splitBinary == null) {
                    _splitBinary = new Dictionary<CyreDorType, bool>().DefValueForEnumKey(false);
                }

                bool _def = false;
                bool v = _splitBinary.SafeGet(_activeAppType, _def);
                return v;
            }
            private set {
                if (_splitBinary == null) {
                    _splitBinary = new Dictionary<CyreDorType, bool>().DefValueForEnumKey(false); ;
                }

                _splitBinary.SafeSet(_activeAppType, value);
            }
        }

        #endregion Android
    }

    #endregion App Info Nested

    /// <summary>
    /// Read live from MgUnityHelper on every access and never serialized; it is listed under both
    /// the Services and App Info categories.
    /// </summary>
    [InspectorCategory("Services")]
    [InspectorCategory("App Info")]
    [InspectorMargin(12)]
    [InspectorHeader("Active Runtime Platform")]
    [InspectorDivider]
    [InspectorOrder(100)]
    [NotSerialized]
    [ShowInInspector]
    public CyreDorPlatform activePlatform {
        get { return MgUnityHelper.platform; }
    }

    #endregion App Profile

    #region Scene Nested

    /// <summary>
    /// Build indices of the scenes used at startup; logoIndex is fixed at 0 and mainIndex defaults
    /// to 1.
    /// </summary>
    [Serializable]
    public class SceneSettings {
        [ShowInInspector]
        public int logoIndex {
            get { return 0; }
        }

        [UnityEngine.SerializeField]
        [InspectorHidePrimary]
        private int _mainIndex = 1;

        [ShowInInspector]
        public int mainIndex {
            get { return _mainIndex; }
            set { _mainIndex = value; }
        }

        [UnityEngine.SerializeField]
        [InspectorHidePrimary]
        private int _bannerIndex = -1;

        [ShowInInspector]
        [InspectorHeader("It is index for scene with banner to Push-Cross Service")]
        [InspectorMargin(16)]
        public int bannerIndex {
            get { return _bannerIndex; }
            private set {}
        }
    }

    [InspectorCategory("Scene")]
    [InspectorDivider]
    [InspectorHeader("Конфигурация сцен")]
    [InspectorMargin(20)]
    [InspectorOrder(50)]
    [InspectorTooltip("Параметры конфигурации сцен")]
    [ShowInInspector]
    public SceneSettings scene;

    [Obsolete("use field: scene")]
    [InspectorHidePrimary]
    public SceneSettings Scene {
        get { return scene; }
    }

    #endregion Scene Nested

    #region PNS settings

    [Serializable]
    public class PNSSettings {
        [InspectorDisabled]
        [InspectorMargin(1)]
        public string oneSignalAppId = null;

        /// <summary>
        /// Inspector range 0 to 10; default 0.
        /// </summary>
        [InspectorRange(0, 10, float.NaN)]
        [InspectorMargin(2)]
        [InspectorHeader("Время ожидания Push инициализации (в сек.)")]
        public float timeWaitPushInit = 0f;

        [InspectorHidePrimary]
        public bool enabled {
            // Checked afresh on every read, so the result follows the running device and is never
            // stored with the asset.
            get {
                // для TV не запускаем
                if (SysUtilsProxy.isTV) {
                    return false;
                }

                // PNS Notifications: Android 4.1 (Jelly Bean)
                if ((SysUtilsProxy.apiLevel < 16)) {
                    return false;
                }

                return true;
            }
        }
    }

    #endregion PNS settings

    #region Service: Analytics, AppMetrika, PushNotification, CrossPromition

    #region AppMetrika

    [Serializable]
    public class AppMetrikaSettings {
        /// <summary>
        /// Stored as a single key, not per edition.
        /// </summary>
        [InspectorOrder(1)]
        [InspectorComment(CommentType.None, "Application KEY")]
        public string key = string.Empty;
    }

    /// <summary>
    /// Push settings per edition; pns reads the active edition's entry from it.
    /// </summary>
    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<CyreDorType, AppSettings.PNSSettings> _pnsList;

    [InspectorOrder(10)]
    [InspectorName("PNSList")]
    [InspectorCategory("Services")]
    [InspectorMargin(20)]
    [InspectorHeader("Push Notification Service")]
    [ShowInInspector]
    public Dictionary<CyreDorType, AppSettings.PNSSettings> pnsList {
        get { return _pnsList; }
        private set {
            _pnsList = value;
        }
    }

    /// <summary>
    /// Needs appInfo and an entry for the active edition in _pnsList; with no entry the indexer
    /// throws KeyNotFoundException.
    /// </summary>
    public AppSettings.PNSSettings pns {
        get { return _pnsList[appInfo.activeAppType]; }
    }

    [InspectorOrder(30)]
    [InspectorCategory("Services")]
    [InspectorMargin(20)]
    [InspectorHeader("AppMetrika")]
    [ShowInInspector]
    public AppMetrikaSettings appMetrikaSettings;

    #endregion AppMetrika

    #region File storage services

    /// <summary>
    /// Chooses a storage service for each kind of downloaded content; each of the four choices
    /// defaults to OVH.
    /// </summary>
    [Serializable]
    public class FileStorageSettings {
        [InspectorComment(CommentType.None, "Выбор сервиса хранения файлов по умолчанию")]
        [ShowInInspector]
        public CyreDorStorageServices defaultStorage = CyreDorStorageServices.OVH;

        [InspectorComment(CommentType.None, "Выбор сервиса хранения файлов оболочки")]
        [ShowInInspector]
        public CyreDorStorageServices StorageForShell = CyreDorStorageServices.OVH;

        [InspectorComment(CommentType.None, "Выбор сервиса хранения файлов для звуков")]
        [ShowInInspector]
        public CyreDorStorageServices StorageForAudioLoader = CyreDorStorageServices.OVH;

        [InspectorComment(CommentType.None, "Выбор сервиса хранения файлов для Cross promotion")]
        [ShowInInspector]
        public CyreDorStorageServices StorageForCrossPromo = CyreDorStorageServices.OVH;
    }

    [InspectorOrder(40)]
    [InspectorMargin(20)]
    [InspectorCategory("Services")]
    [InspectorHeader("File storage services")]
    [ShowInInspector]
    public FileStorageSettings FileStorage;

    #endregion File storage services

    #region FireBase

    /// <summary>
    /// Both values default to empty strings.
    /// </summary>
    [Serializable]
    public class FireBaseSettings {
        [InspectorComment(CommentType.None, "Домен для DynamicLinks")]
        [InspectorOrder(1)]
        public string dynamicLinksDomain = string.Empty;

        [InspectorComment(CommentType.None, "ProviderToken для DynamicLinks")]
        [InspectorOrder(2)]
        public string ProviderToken = string.Empty;
    }

    [InspectorOrder(20)]
    [InspectorMargin(20)]
    [InspectorCategory("Services")]
    [InspectorHeader("FireBase")]
    [ShowInInspector]
    public FireBaseSettings fireBaseSettings;

    #endregion FireBase

    #region IAP

    /// <summary>
    /// With enabled on, the inspector shows uiViewMode and uriPrefabs; with it off, it shows
    /// getFullVersionViewMode and getFullVersionUriPrefabs, so one of the two sets applies at a
    /// time.
    /// </summary>
    [Serializable]
    public class IAPSettings {
        [InspectorOrder(1)]
        public bool enabled = false;

        [InspectorName("Broadcast PlayMaker Events")]
        [InspectorOrder(2.1)]
        public bool broadcastPMEvents = true;

        [InspectorHideIf("enabled")]
        [InspectorOrder(2.05)]
        public CyreDorUIViewMode getFullVersionViewMode = CyreDorUIViewMode.BuyFullVersionView;

        [InspectorName("UIView Mode")]
        [InspectorOrder(2)]
        [InspectorShowIf("enabled")]
        public CyreDorUIViewMode uiViewMode = CyreDorUIViewMode.InAppView;

        /// <summary>
        /// Prefab paths per UI language for the in-app view; the public accessor returns the stored
        /// dictionary as is, with no lazy creation.
        /// </summary>
        [SerializeField]
        [InspectorHidePrimary]
        [InspectorOrder(3)]
        private Dictionary<CyreDorUILang, string> _uriPrefabs;

        [InspectorOrder(3.1)]
        [InspectorShowIf("enabled")]
        [ShowInInspector]
        public Dictionary<CyreDorUILang, string> uriPrefabs {
            get { return _uriPrefabs; }
            private set {
                _uriPrefabs = value;
            }
        }

        [SerializeField]
        [InspectorHidePrimary]
        [InspectorOrder(3.05)]
        private Dictionary<CyreDorUILang, string> _uriGfVPrefabs;

        [InspectorHideIf("enabled")]
        [InspectorOrder(3.15)]
        [ShowInInspector]
        public Dictionary<CyreDorUILang, string> getFullVersionUriPrefabs {
            get { return _uriGfVPrefabs; }
            private set {
                _uriGfVPrefabs = value;
            }
        }

        /// <summary>
        /// Inspector range 0.2 to 2.5 seconds.
        /// </summary>
        [InspectorRange(0.2f, 2.5f, float.NaN)]
        [InspectorOrder(4.1)]
        [InspectorTooltip("Задержка перед закрытием UIView InApp/GetFullVersion для создания эффектов")]
        public float timeWaitBeforeClose = 0.2f;
    }

    [InspectorCategory("Services")]
    [InspectorHeader("IAP: in-app purchases")]
    [InspectorName("IAP")]
    [InspectorMargin(20)]
    [InspectorOrder(1)]
    [ShowInInspector]
    public AppSettings.IAPSettings iap;

    [Obsolete("use field: iap")]
    [InspectorHidePrimary]
    public AppSettings.IAPSettings IAP {
        get { return iap; }
    }

    #endregion IAP

    #region Promo Nested

    /// <summary>
    /// Timing, icon behaviour and logging options for cross-promotion; the log groups below are
    /// shown only while logMessages is on.
    /// </summary>
    [Serializable]
    public class PromoSettings {

        /// <summary>
        /// Log Message Options
        /// </summary>
        [Serializable]
        public class LogOptions {

            /// <summary>
            /// This option's own switch; it takes effect only while the global promo logMessages
            /// switch is also on.
            /// </summary>
            [SerializeField]
            private bool _enabled;

            [InspectorShowIf("enabled")]
            public Color messageColor = Color.cyan;

            [NotSerialized]
            public bool enabled {
                get {
                    // Reads the switch through the singleton, not through the object that owns
                    // this option, so an AppSettings other than instance still follows the
                    // singleton's logMessages.
                    return AppSettings.instance.promo.logMessages && _enabled;
                }
            }
        }

        /// <summary>
        /// "processing & analytic" Log Message Options
        /// </summary>
        [Serializable]
        public class ProcessingAndAnalyticsLog {

            /// <summary>
            /// Separate switches and colours for processing and analytics messages.
            /// </summary>
            public LogOptions processing = new LogOptions();

            public LogOptions analytics = new LogOptions();
        }

        /// <summary>
        /// Лог для работы с баннерами встречки
        /// </summary>
        [Serializable]
        public class PromoUsageAnalyticsLog {
            /// <summary>
            /// Same two-level gate as LogOptions, plus an extra switch for drawing icon bounds.
            /// </summary>
            [SerializeField]
            private bool _enabled;

            /// <summary>
            /// Отрисовка границ иконки, и цветовая сигнализация смены ее состояния видимости.
            /// </summary>
            [InspectorComment(CommentType.None, "Отрисовка границ иконки, и цветовая сигнализация смены ее состояния видимости.")]
            [InspectorShowIf("enabled")]
            [SerializeField]
            private bool _drawIconBoundingBox;

            [InspectorShowIf("enabled")]
            public Color messageColor = Color.cyan;

            [InspectorShowIf("drawIconBoundingBox")]
            [InspectorComment(CommentType.None, "Иконка видна пользователю.")]
            public Color iconIsVisibleColor = Color.green;

            [InspectorShowIf("drawIconBoundingBox")]
            [InspectorComment(CommentType.None, "Осуществляется переключение иконки между состояниями видимости.")]
            public Color iconIsChangingStateColor = Color.gray;

            [InspectorShowIf("drawIconBoundingBox")]
            [InspectorComment(CommentType.None, "Иконка не видна пользователю.")]
            public Color iconIsHiddenColor = Color.red;

            [InspectorShowIf("drawIconBoundingBox")]
            [InspectorComment(CommentType.None, "Цвет границ камеры.")]
            public Color cameraColor = Color.cyan;

            [InspectorShowIf("drawIconBoundingBox")]
            [InspectorComment(CommentType.None, "Цвет границ объектов, за которые иконка может спрятаться.")]
            public Color iconOverlappingObjectsColor = Color.magenta;

            [NotSerialized]
            public bool enabled {
                get {
                    return AppSettings.instance.promo.logMessages && _enabled;
                }
            }

            public bool drawIconBoundingBox {
                get {
                    // Three switches must all be on: logMessages true and _enabled true but
                    // _drawIconBoundingBox false gives false.
                    return enabled && _drawIconBoundingBox;
                }
            }
        }

        /// <summary>
        /// Лог для работы с баннерами встречки
        /// </summary>
        [Serializable]
        public class PromoUsageLog {

            /// <summary>
            /// The analytics and animation groups use the richer options, so each can draw icon
            /// bounds independently.
            /// </summary>
            public LogOptions processing = new LogOptions();
            public PromoUsageAnalyticsLog analytics = new PromoUsageAnalyticsLog();
            public PromoUsageAnalyticsLog animation = new PromoUsageAnalyticsLog();
        }

        [InspectorMargin(5)]
        [InspectorOrder(0.2)]
        [ShowInInspector]
        [SerializeField]
        [InspectorComment(CommentType.None, "(сек) Время ожидания перед загрузкой бандлов нового языка.")]
        public int loadNewLangDelay = 60;

        [InspectorMargin(5)]
        [InspectorOrder(0.3)]
        [SerializeField]
        [ShowInInspector]
        [InspectorComment(CommentType.None, "(сек) Время ожидания перед удалением неиспользуемых бандлов.")]
        public int unloadUnusedPromoDelay = 120;

        [InspectorMargin(5)]
        [InspectorComment(CommentType.None, "Характер движения иконок по сцене.")]
        [InspectorOrder(0.4)]
        [ShowInInspector]
        public IconMovementType iconMovementType;

        [InspectorMargin(5)]
        [InspectorComment(CommentType.None, "Характер управления анимацией иконок.")]
        [InspectorOrder(0.5)]
        [ShowInInspector]
        public IconAnimationControlType iconAnimationControlType;

        [InspectorMargin(5)]
        [InspectorComment(CommentType.None, "Включить отправку аналитики при работе в редакторе.")]
        [InspectorOrder(0.9)]
        [ShowInInspector]
        public bool sendAnalyticsInEditor = false;

        /// <summary>
        /// Master switch that every LogOptions and PromoUsageAnalyticsLog enabled check reads.
        /// </summary>
        [InspectorMargin(5)]
        [InspectorComment(CommentType.None, "Вывод в консольку сообщений о процессе работы со встречкой.")]
        [InspectorOrder(1.0)]
        [ShowInInspector]
        public bool logMessages = false;

        /// <summary>
        /// Each config file or promo activity has its own log options, all gated by logMessages.
        /// </summary>
        [InspectorComment(CommentType.None, "Вывод сообщений о работе с конфигурационным файлом appsidentifiersstate.")]
        [InspectorOrder(1.1)]
        [InspectorShowIf("logMessages")]
        public LogOptions appsIdentifiersStateLog = new LogOptions();

        [InspectorComment(CommentType.None, "Вывод сообщений о работе с конфигурационным файлом appscountriesstate.")]
        [InspectorOrder(1.2)]
        [InspectorShowIf("logMessages")]
        public LogOptions appsCountriesStateLog = new LogOptions();

        [InspectorComment(CommentType.None, "Вывод сообщений о работе с конфигурационным файлом crosspromostate. Processing - загрузка и использование, analytics - сообщения аналитики.")]
        [InspectorOrder(1.3)]
        [InspectorShowIf("logMessages")]
        public ProcessingAndAnalyticsLog crossPromoStateLog = new ProcessingAndAnalyticsLog();

        [InspectorComment(CommentType.None, "Вывод сообщений о работе с иконками и баннерами. Processing - использование, analytics - сообщения аналитики, animation - работа с анимацией.")]
        [InspectorOrder(1.4)]
        [InspectorShowIf("logMessages")]
        public PromoUsageLog promoUsageLog = new PromoUsageLog();

        [InspectorComment(CommentType.None, "Вывод сообщений о работе с баннером после покупки. Processing - использование, analytics - сообщения аналитики.")]
        [InspectorOrder(1.5)]
        [InspectorShowIf("logMessages")]
        public ProcessingAndAnalyticsLog inappBannerUsageLog = new ProcessingAndAnalyticsLog();

        [InspectorComment(CommentType.None, "Загрузка бандлов встречки. Processing - загрузка и использование, analytics - сообщения аналитики.")]
        [InspectorOrder(1.6)]
        [InspectorShowIf("logMessages")]
        public ProcessingAndAnalyticsLog loadingBundlesLog = new ProcessingAndAnalyticsLog();
    }

    [InspectorCategory("Services")]
    [InspectorMargin(20)]
    [InspectorHeader("Cross promotion")]
    [InspectorName("Promo")]
    [InspectorOrder(50)]
    [ShowInInspector]
    public PromoSettings promo;

    #endregion Promo Nested

    #endregion Service: Analytics, AppMetrika, PushNotification, CrossPromition

    #region UI Nested

    /// <summary>
    /// Language support, default language, Resources paths and the click sound used by the UI.
    /// </summary>
    [Serializable]
    public class UISettings {
        /// <summary>
        /// Must equal the number of CyreDorUILang values; supportedLang uses it to tell whether the
        /// list is complete and to accept or reject a new list.
        /// </summary>
        private const int langCount = 19;

        [SerializeField]
        [InspectorHidePrimary]
        private Dictionary<CyreDorUILang, bool> _supportedLang;

        [SerializeField]
        [InspectorHidePrimary]
        private bool _isMultiLang = true;

        [SerializeField]
        [InspectorHidePrimary]
        private CyreDorUILang _defaultLang = CyreDorUILang.en;

        private string _defaultLangStr = string.Empty;

        [InspectorShowIf("_isMultiLang")]
        [ShowInInspector]
        public Dictionary<CyreDorUILang, bool> supportedLang {
            get {
                // Runs on every read while the dictionary is missing or short: adds each absent
                // language as false and forces en to true; a dictionary with 5 entries gets the
                // other 14 added, and a complete one is returned untouched.
                if ((_supportedLang == null) || (_supportedLang.Count < langCount)) {
                    if (_supportedLang == null) {
                        _supportedLang = new Dictionary<CyreDorUILang, bool>();
                    }

                    foreach (CyreDorUILang l in typeof(CyreDorUILang).GetEnumValues()) {
                        if (!_supportedLang.ContainsKey(l)) {
                            _supportedLang.Add(l, false);
                        }
                    }

                    _supportedLang[CyreDorUILang.en] = true;
                }

                return _supportedLang;
            }
            private set {
                // A replacement is accepted only when it holds exactly langCount entries; null or
                // any other size is ignored without a message.
                if ((value != null) && value.Count == langCount) {
                    _supportedLang = value;
                }
            }
        }

        [InspectorComment(CommentType.None, "!R")]
        [ShowInInspector]
        public bool isMultiLang {
            get { return _isMultiLang; }
            private set {
                // Switching to multi-language resets the default to en and clears the cached
                // string; switching it off keeps the current default.
                _isMultiLang = value;
                if (_isMultiLang) {
                    _defaultLang = CyreDorUILang.en;
                    _defaultLangStr = string.Empty;
                }
            }
        }

        [InspectorComment(CommentType.None, "!R")]
        [ShowInInspector]
        public CyreDorUILang defaultLang {
            get { return _defaultLang; }
            private set {
                // The cache is cleared before validation, so a rejected value only causes the
                // unchanged name to be computed again.
                _defaultLangStr = string.Empty;

                if (_isMultiLang) {
                    // Multi-language mode accepts only a language marked supported; the
                    // supportedLang getter fills every enum key first, so the lookup itself finds
                    // an entry.
                    if ((value != CyreDorUILang.unknown) && supportedLang[value]) {
                        _defaultLang = value;
                    } else {
                        Debug.LogError("AppSettings:DefaultLang: '".AddTime() + value + "' is not suppoerted lang!");
                    }
                } else {
                    // Single-language mode accepts any language except unknown, which is dropped
                    // silently.
                    if (value != CyreDorUILang.unknown) {
                        _defaultLang = value;
                    }
                }
            }
        }

        public string defaultLangStr {
            get {
                // Recomputed only after the setters above clear it.
                if (string.IsNullOrEmpty(_defaultLangStr)) {
                    _defaultLangStr = defaultLang.ConvertToString();
                }

                return _defaultLangStr;
            }
        }

        [InspectorComment(CommentType.None, "Screen SleepTimeout.NeverSleep = -1 or SleepTimeout.SystemSetting = -2")]
        [InspectorRange(-2, 300, float.NaN)]
        public int sleepTimeout = -1;

        [InspectorComment(CommentType.None, "Сайт: домашняя страница")]
        [InspectorMargin(12)]
        [ShowInInspector]
        public string uriHome {
            get { return "http://kidsstudio.example"; }
        }

        [Obsolete("AppSettings.UI.Nested.cs - use property uriHome")]
        public string UrlHome {
            get { return uriHome; }
        }

        [InspectorComment(CommentType.None, "Путь к текстовым assets в Resources")]
        [ShowInInspector]
        public string uriTexts {
            get { return "UI/Texts/"; }
        }

        [Obsolete("AppSettings.UI.Nested.cs - use property uriTexts")]
        public string UriTexts {
            get { return uriTexts; }
        }

        [InspectorComment(CommentType.None, "Путь к текстурам в Resources")]
        [ShowInInspector]
        public string uriTextures {
            get { return "UI/Textures/"; }
        }

        [Obsolete("AppSettings.UI.Nested.cs - use property uriTextures")]
        public string UriTextures {
            get { return uriTextures; }
        }

        [InspectorComment(CommentType.None, "Путь к звуковым эффектам в Resources")]
        [ShowInInspector]
        public string uriSounds {
            get { return "UI/Sounds/"; }
        }

        [Obsolete("AppSettings.UI.Nested.cs - use property uriSounds")]
        public string UriSounds {
            get { return uriSounds; }
        }

        /// <summary>
        /// Not serialized, so each loaded asset starts with "SingleClick"; the setter also falls
        /// back to that name for null or empty input.
        /// </summary>
        [NonSerialized]
        private string _clickName = "SingleClick";

        [InspectorComment(CommentType.None, "Имя аудиофайла клика")]
        [ShowInInspector]
        public string clickName {
            get { return _clickName; }
            private set {
                if (!string.IsNullOrEmpty(value)) {
                    _clickName = value;
                } else {
                    _clickName = "SingleClick";
                }
            }
        }

        [ShowInInspector]
        public string uriClick {
            // Joins the sounds folder and clip name: with the default name this gives
            // "UI/Sounds/SingleClick".
            get { return uriSounds + clickName; }
        }
    }

    [InspectorMargin(20)]
    [InspectorCategory("UI")]
    [InspectorHeader("Параметры UI: язык, Resources, UIView")]
    [InspectorName("UI")]
    [InspectorOrder(30)]
    [ShowInInspector]
    public UISettings ui;

    /// <summary>
    /// Obsolete alias returning the same ui object; the Scene, IAP and Effect aliases work the same
    /// way.
    /// </summary>
    [Obsolete("use field: ui")]
    [InspectorHidePrimary]
    public UISettings UI {
        get { return ui; }
    }

    #endregion UI Nested

    #region Effect Nested

    /// <summary>
    /// Default effect parameters; each is null until set in the asset.
    /// </summary>
    [Serializable]
    public class EffectSettings {
        [InspectorTooltip("Параметры по умолчанию для ScreenFading")]
        public FadingParams fading = null;

        [InspectorTooltip("Параметры по умолчанию для фона затемнения Parental Gate")]
        public BackScreenParams parentalGateBackScreen = null;

        [InspectorTooltip("Параметры по умолчанию для фона затемнения банера Cross Promotion")]
        public BackScreenParams crossPromoBannerBackScreen = null;
    }

    [InspectorCategory("UI")]
    [InspectorMargin(20)]
    [InspectorHeader("Параметры Effects: fading")]
    [InspectorOrder(30.1f)]
    [ShowInInspector]
    public EffectSettings effect;

    [Obsolete("use field: effect")]
    [InspectorHidePrimary]
    public EffectSettings Effect {
        get { return effect; }
    }

    #endregion Effect Nested
}
