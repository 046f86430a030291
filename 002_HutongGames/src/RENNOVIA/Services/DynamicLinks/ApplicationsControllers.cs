/*
 * Keeps two sets of cross-promotion config in step with a version number delivered through Unity
 * Remote Settings. Each controller loads its saved state on wake and subscribes to
 * RemoteSettings.Updated. When the remote integer differs from the saved codeVersion, it downloads
 * the config file, checks that the file's version matches the requested one, saves it to disk and
 * only then swaps it into memory. AppsCountriesController answers per-country availability.
 * AppsIdentifiersContoller maps tags to app entries and opens an installed app (preferring the
 * "-paid" variant) or its store page. It also records each open in local prefs, so a later resume
 * or the next launch can send a come-back analytics event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RESTClient;
using RENNOVIA.FileStorage;
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;

namespace RENNOVIA.Services.DynamicLinks
{
    /// <summary>
    /// Answers whether a tagged app may be promoted in a country. _state must be assigned in
    /// DoAwake before IsAvailableInCountry or a remote update reads it.
    /// </summary>
    public class AppsCountriesController : GlobalSingletonBehaviour<AppsCountriesController>
    {
        public const string logMessagePrefix = "AppsCountriesState";

        private AppsCountriesState _state;
        private string _rsKey;
        private RemoteSettings.UpdatedEventHandler _remoteUpdateHandler;

        public static void Log(params object[] text)
        {
            LogMessage(CrossLogger.MessageType.Info, text);
        }

        public static void LogError(params object[] text)
        {
            LogMessage(CrossLogger.MessageType.Error, text);
        }

        static void LogWarning(params object[] text)
        {
            LogMessage(CrossLogger.MessageType.Warning, text);
        }

        static void LogMessage(CrossLogger.MessageType msgType, params object[] text)
        {
            // Every Log, LogWarning and LogError call of this controller is silently dropped while
            // this settings flag is off.
            if (!AppSettings.instance.promo.appsCountriesStateLog.enabled)
                return;

            CrossLogger.LogMsg(msgType, AppSettings.instance.promo.appsCountriesStateLog.messageColor, logMessagePrefix, text);
        }

        public bool IsAvailableInCountry(string appTag, CyreDorCountryCode countryCode)
        {
            if (string.IsNullOrEmpty(appTag))
                return false;

            AppCountriesInfo info;
            // An app with no entry in the state counts as available everywhere, so only an empty
            // or null tag yields false.
            if (!_state.apps.TryGetValue(appTag, out info))
                return true;
            
            return info.IsAvailableInCountry(countryCode);
        }

        void HandleRemoteUpdate()
        {
            // Runs on every Remote Settings refresh. A missing key or a value of zero or less
            // stops here, so a non-positive number is never treated as a version.
            if (!RemoteSettings.HasKey(_rsKey))
            {
                LogWarning(
                    "Remote Settings update failed; can not find key ", _rsKey,
                    ". No further actions required."
                );
                return;
            }

            int codeVer = RemoteSettings.GetInt(_rsKey);
            if (codeVer <= 0)
            {
                LogWarning(
                    "Remote Settings update failed; can not process value. Key = ", _rsKey,
                    ". No further actions required."
                );
                return;
            }

            // An equal version means the saved file is already current. For example, saved 3 and
            // remote 3 returns here, while remote 4 goes on to request the file.
            if (codeVer == _state.codeVersion)
            {
                Log(
                    "received Remote Settings update. Key = ", _rsKey, ", value = ", codeVer,
                    ". Value is the same as the one saved previously, no further actions required."
                );
                return;
            }

            Log(
                "received Remote Settings update. Key = ", _rsKey, ", value = ", codeVer,
                ". Saved instance is of v ", _state.codeVersion, ", so we'll proceed with config file update."
                );

            Log(
                "requesting config from ", CrossStorageUtils.GetCurrentStorageType(),
                " server at ", AppsCountriesState.remoteUri
            );

            // The lambda captures codeVer, so the response is checked against the version that
            // triggered this particular request.
            FileLoader.GetTextBlob(
                FileLoader.LoadSet.CROSS_PROMO,
                (response) => { ProcessRequestResponce(response, codeVer); },
                AppsCountriesState.remoteUri
            );
        }

        /// <summary>
        /// Applies a download only if every step passes: no transport error, parseable content,
        /// matching codeVersion and a successful save. Any failure returns early and leaves the
        /// previous _state in use.
        /// </summary>
        void ProcessRequestResponce(RestResponse response, int newCodeVersion)
        {
            if (response.IsError)
            {
                LogError(
                    "received server responce with error. ", response.ErrorMessage,
                    ". Url: ", response.Url
                );
                return;
            }

            AppsCountriesState state = MgBaseJSONData<AppsCountriesState>.CreateFromString(response.Content);
            if (state == null)
            {
                LogError(
                    "received server responce. Can not process file content. Url: ",
                    response.Url
                );
                return;
            }

            // For example, if Remote Settings says 5 but the server file still carries 4, the file
            // is rejected. Nothing changes until a later update arrives.
            if (state.codeVersion != newCodeVersion)
            {
                LogWarning(
                    "received server responce. Version on server (",
                    state.codeVersion, ") is different from the requested one (",
                    newCodeVersion, "). Url: ", response.Url
                );
                return;
            }
            
            // Saving before assigning keeps the disk copy and memory on the same version. A failed
            // save leaves both on the old one.
            if (!state.SaveToFile())
            {
                LogError(
                    "failed to save new data to the device. Url: ",
                    response.Url
                );
                return;
            }

            _state = state;
            Log("successfully updated from server (new version is ", newCodeVersion, ")");
        }

        protected override void DoAwake()
        {
            _state = AppsCountriesState.CreateInstanceFromSavedData();

            // The key is built from "ac" and "configVersion"; the identifiers controller uses
            // "ai", so the two configs are versioned independently.
            _rsKey = AnalyticsKey.Create(new RennoviaAnalyticsKey("ac", "configVersion"));

            _remoteUpdateHandler = HandleRemoteUpdate;
            // The delegate is kept in a field so DoDestroy can remove exactly the instance that
            // was added.
            RemoteSettings.Updated += _remoteUpdateHandler;
        }

        protected override void DoDestroy()
        {
            if (_remoteUpdateHandler != null)
                RemoteSettings.Updated -= _remoteUpdateHandler;
        }
    }

    /// <summary>
    /// Resolves app tags to identifier entries, opens apps or store pages, and reports through
    /// analytics when the user returns.
    /// </summary>
    public class AppsIdentifiersContoller : GlobalSingletonBehaviour<AppsIdentifiersContoller>
    {
        public const string logMessagePrefix = "AppsIdentifiersState";

        /// <summary>
        /// Appended to a tag to find the paid variant of the same app.
        /// </summary>
        const string _paidAppSuffix = "-paid";

        AppsIdentifiersState _state;
        string _rsKey;
        RemoteSettings.UpdatedEventHandler _remoteUpdateHandler;
        /// <summary>
        /// Set whenever an app or store page is opened and cleared in SendComeBackAnalytics. The
        /// next resume only counts as a come-back while it is true.
        /// </summary>
        bool _waitForComeBack;
        /// <summary>
        /// Chooses the come-back action name. Its default value is StorePage until an open assigns
        /// another source.
        /// </summary>
        ComeBackSource _comeBackSource;
        /// <summary>
        /// While true, a resume is not treated as a come-back. OpenStore and TryOpenInstalledApp
        /// both reset it to false.
        /// </summary>
        bool _waitForStorePageToBeClosed;
        bool _applicationIsPaused;

        /// <summary>
        /// Lookup table from tag to entry. It starts empty, so lookups miss until UpdateAppLinks
        /// points it at the loaded state.
        /// </summary>
        Dictionary<string, AppIdentifierInfo> _tagAppsInfo = new Dictionary<string, AppIdentifierInfo>();

        /// <summary>
        /// These four prefs keys hold the last "open" event; DoAwake fills them in through
        /// CPMgLocalPrefs.CreateKey.
        /// </summary>
        string _openLinkEventPrefsKey = string.Empty;
        string _openLinkAppPrefsKey = string.Empty;
        string _openLinkTagPrefsKey = string.Empty;
        string _openLinkTimePrefsKey = string.Empty;

        enum ComeBackSource
        {
            StorePage,
            StoreApp,
            InstalledApp
        }

        public static void Log(params object[] text)
        {
            LogMessage(CrossLogger.MessageType.Info, text);
        }

        public static void LogError(params object[] text)
        {
            LogMessage(CrossLogger.MessageType.Error, text);
        }

        static void LogWarning(params object[] text)
        {
            LogMessage(CrossLogger.MessageType.Warning, text);
        }

        static void LogMessage(CrossLogger.MessageType msgType, params object[] text)
        {
            if (!AppSettings.instance.promo.appsIdentifiersStateLog.enabled)
                return;

            CrossLogger.LogMsg(
                msgType,
                AppSettings.instance.promo.appsIdentifiersStateLog.messageColor,
                logMessagePrefix,
                text
            );
        }

        public bool HasCurrentPlatformEntry(string appTag)
        {
            AppIdentifierInfo info;
            return TryGetAppEntryByTag(appTag, out info) && info.hasCurrentPlatformEntry;
        }

        /// <summary>
        /// Checks the paid variant first, then the tag itself. For example, "puzzle" checks
        /// "puzzle-paid" and then "puzzle". A tag already ending in "-paid" yields an empty paid
        /// tag, which the lookup rejects.
        /// </summary>
        public bool IsInstalled(string appTag, bool forceCheck = true)
        {
            AppIdentifierInfo info = null;

            if (TryGetAppEntryByTag(GetTagOfPaidVersionOfTheApp(appTag), out info) && info.IsInstalled(forceCheck))
                return true;
            
            return TryGetAppEntryByTag(appTag, out info) && info.IsInstalled(forceCheck);
        }

        /// <summary>
        /// Always sends "request" first. An unknown tag sends "requestFailed" and returns false.
        /// Otherwise it returns true, whether an installed app was launched or the store page was
        /// opened.
        /// </summary>
        public bool OpenApp(string appTag, string analyticsEventName, CyreDorReferalsSource referalsSource)
        {
            if (string.IsNullOrEmpty(appTag))
                return false;

            SendAnalytics(
                analyticsEventName,
                "request",
                appTag,
                appTag
            );

            AppIdentifierInfo info;

            if (!TryGetAppEntryByTag(appTag, out info))
            {
                SendAnalytics(
                    analyticsEventName,
                    "requestFailed",
                    appTag,
                    appTag
                );
                return false;
            }

            // Only App items can be launched directly; every other item type goes straight to the
            // store.
            if (info.itemType == AppIdentifierInfo.ItemType.App)
            {
                AppIdentifierInfo paidInfo;

                if (TryGetAppEntryByTag(GetTagOfPaidVersionOfTheApp(appTag), out paidInfo) && TryOpenInstalledApp(paidInfo, appTag, analyticsEventName))
                    return true;

                if (TryOpenInstalledApp(info, appTag, analyticsEventName))
                    return true;
            }
            
            // OpenStore does not set this flag itself, so it is raised here before the store is
            // opened.
            _waitForComeBack = true;
            OpenStore(info, analyticsEventName, referalsSource);
            return true;

        }

        public AppIdentifierInfo GetAppIdentifierInfoByTag(string appTag)
        {
            AppIdentifierInfo info;
            return TryGetAppEntryByTag(appTag, out info) ? info : null;
        }

        public AppIdentifierInfo GetAppIdentifierInfoByID(string appId)
        {
            return GetAppEntryById(appId);
        }

        /// <summary>
        /// Returns the state's own list rather than a new one, so changes made by a caller affect
        /// the state. The empty list is returned only when no state is loaded.
        /// </summary>
        public List<AppIdentifierInfo> GetAppIdentifiers()
        {
            if (_state == null)
                return new List<AppIdentifierInfo>();

            return _state.identifiers;
        }

        /// <summary>
        /// Raised from RegisterComebackFromStore after the come-back analytics, on any resume that
        /// follows an open.
        /// </summary>
        public event EventHandler ReturnFromStore;

        /// <summary>
        /// Picks one of three sending paths. The in-app banner event uses its own log flag and
        /// colour, other events use the promo log, and plain sending is used when logging is off.
        /// </summary>
        public void SendAnalytics(string eventName, string action, string appKey, string tagKey)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>
            {
                { "action", action },
                { "app", appKey },
                { "tag", tagKey }
            };

            if (eventName == CPAnalytics.bannerInappEvent && AppSettings.instance.promo.inappBannerUsageLog.analytics.enabled)
            {
                CPAnalytics.SendEventAndLog(
                    eventName,
                    dict,
                    AppSettings.instance.promo.inappBannerUsageLog.analytics.messageColor
                );
            }
            else if (AppSettings.instance.promo.promoUsageLog.analytics.enabled)
            {
                CPAnalytics.SendEventAndLog(
                    eventName,
                    dict,
                    AppSettings.instance.promo.promoUsageLog.analytics.messageColor
                );
            }
            else
            {
                CPAnalytics.SendEvent(
                    eventName,
                    dict
                );
            }

            // String.Contains is an ordinal, case-sensitive match, so "openApp" and "openStore"
            // are recorded while "request" and the "comeBack..." actions are not. The record
            // survives a restart because it is written to the prefs file.
            if (action.Contains("open"))
            {
                CPMgLocalPrefs.SetString(_openLinkEventPrefsKey, eventName, false);
                CPMgLocalPrefs.SetString(_openLinkAppPrefsKey, appKey, false);
                CPMgLocalPrefs.SetString(_openLinkTagPrefsKey, tagKey, false);
                CPMgLocalPrefs.SetCurrentTimeOffset(_openLinkTimePrefsKey, false);

                CPMgLocalPrefs.TriggerSaveToFile();
            }
        }
        
        /// <summary>
        /// Same version gate as in AppsCountriesController, but it reads the "ai" key and the
        /// identifiers config file.
        /// </summary>
        void HandleRemoteUpdate()
        {
            if (!RemoteSettings.HasKey(_rsKey))
            {
                LogWarning(
                    "Remote Settings update failed; can not find key ", _rsKey,
                    ". No further actions required."
                );
                return;
            }

            int codeVer = RemoteSettings.GetInt(_rsKey);
            if (codeVer <= 0)
            {
                LogWarning(
                    "Remote Settings update failed; can not process value. Key = ", _rsKey,
                    ". No further actions required."
                );
                return;
            }

            if (codeVer == _state.codeVersion)
            {
                Log(
                    "received Remote Settings update. Key = ", _rsKey, ", value = ", codeVer,
                    ". Value is the same as the one saved previously, no further actions required."
                );
                return;
            }

            Log(
                "received Remote Settings update. Key = ", _rsKey, ", value = ", codeVer,
                ". Saved instance is of v ", _state.codeVersion, ", so we'll proceed with config file update."
                );

            Log(
                "requesting config from ", CrossStorageUtils.GetCurrentStorageType(),
                " server at ", AppsIdentifiersState.remoteUri
            );

            FileLoader.GetTextBlob(
                FileLoader.LoadSet.CROSS_PROMO,
                (response) => { ProcessRequestResponce(response, codeVer); },
                AppsIdentifiersState.remoteUri
            );
        }

        void ProcessRequestResponce(RestResponse response, int newCodeVersion)
        {
            if (response.IsError)
            {
                LogError(
                    "received server responce with error. ", response.ErrorMessage,
                    ". Url: ", response.Url
                );
                return;
            }

            AppsIdentifiersState state = MgBaseJSONData<AppsIdentifiersState>.CreateFromString(response.Content);
            if (state == null)
            {
                LogError(
                    "received server responce. Can not process file content. Url: ",
                    response.Url
                );
                return;
            }

            if (state.codeVersion != newCodeVersion)
            {
                LogWarning(
                    "received server responce. Version on server (",
                    state.codeVersion, ") is different from the requested one (",
                    newCodeVersion, "). Url: ", response.Url
                );
                return;
            }

            if (!state.SaveToFile())
            {
                LogError(
                    "failed to save new data to the device. Url: ",
                    response.Url
                );
                return;
            }

            _state = state;
            // The tag table must be repointed after the swap; otherwise lookups would keep using
            // the old entries.
            UpdateAppLinks();

            Log("successfully updated from server (new version is ", newCodeVersion, ")");
        }

        /// <summary>
        /// Points the tag table at the state's tagIdentifiers. If the running app's settings have
        /// no tag, it finds the app's own entry by appId and stores that entry's tag.
        /// </summary>
        void UpdateAppLinks()
        {
            if (_state == null)
                return;

            _tagAppsInfo = _state.tagIdentifiers;

            AppSettings.AppInformation info = AppSettings.instance.appInfo;

            if (string.IsNullOrEmpty(info.appTag))
            {
                AppIdentifierInfo appInfo = GetAppEntryById(info.appId);

                if (appInfo != null)
                    info.UpdateAppTag(appInfo.tag);
            }
        }

        AppIdentifierInfo GetAppEntryById(string appId)
        {
            // Performs a linear scan of the table. The first entry with a matching appId wins, and
            // an empty or null id returns null without scanning.
            var result = string.IsNullOrEmpty(appId) ? null :
                _tagAppsInfo.Values.FirstOrDefault(x => (x.appId == appId));

            return result;
        }

        bool TryGetAppEntryByTag(string appTag, out AppIdentifierInfo info)
        {
            info = null;
            return !string.IsNullOrEmpty(appTag) && _tagAppsInfo.TryGetValue(appTag, out info);
        }
        
        /// <summary>
        /// For example, "puzzle" becomes "puzzle-paid", while "puzzle-paid" becomes an empty
        /// string, so a paid tag never looks up "puzzle-paid-paid".
        /// </summary>
        string GetTagOfPaidVersionOfTheApp(string liteVersionTag)
        {
            if (string.IsNullOrEmpty(liteVersionTag))
                return string.Empty;

            if (liteVersionTag.EndsWith(_paidAppSuffix, StringComparison.Ordinal))
                return string.Empty;

            return liteVersionTag + _paidAppSuffix;
        }

        /// <summary>
        /// The come-back fields are set before the launch, so the pause and resume caused by
        /// leaving the game are attributed to InstalledApp. The opened entry's tag (possibly the
        /// paid one) is sent as the app, and the requested tag is sent as the tag.
        /// </summary>
        bool TryOpenInstalledApp(AppIdentifierInfo appInfo, string tagKey, string analyticsEventName)
        {
            if (appInfo == null || !appInfo.IsInstalled(false))
                return false;

            _waitForComeBack = true;
            _comeBackSource = ComeBackSource.InstalledApp;
            _waitForStorePageToBeClosed = false;

            SendAnalytics(
                analyticsEventName,
                "openApp",
                appInfo.tag,
                tagKey
            );

            SysUtilsProxy.OpenApp(MgCommonUtils.GetAppLocalUri(appInfo.appId), false);

            return true;
        }
        
        /// <summary>
        /// Reads the open record saved by SendAnalytics and sends a come-back action only if the
        /// return happens within bannerComeBackTimeKey seconds (default 600). For example, a return
        /// after 120 s is reported, and one after 900 s is not. The record is deleted either way,
        /// so each open is counted at most once.
        /// </summary>
        void SendComeBackAnalytics()
        {
            _waitForComeBack = false;

            if (CPMgLocalPrefs.HasKey(_openLinkEventPrefsKey, false))
            {
                string eventName = CPMgLocalPrefs.GetString(_openLinkEventPrefsKey, string.Empty, false);
                string appKey = CPMgLocalPrefs.GetString(_openLinkAppPrefsKey, string.Empty, false);
                string tagKey = CPMgLocalPrefs.GetString(_openLinkTagPrefsKey, string.Empty, false);
                // If no time is stored, it defaults to now, which makes diff close to zero.
                DateTimeOffset time = CPMgLocalPrefs.GetTimeOffset(_openLinkTimePrefsKey, DateTimeOffset.Now, false);
                double diff = DateTimeOffset.UtcNow.Subtract(time).TotalSeconds;

                if (diff < RemoteSettings.GetInt(CPRemoteSettings.bannerComeBackTimeKey, 600))
                {
                    string action = string.Empty;
                    // When called from DoAwake, no open has happened in this session, so
                    // _comeBackSource still holds StorePage. A record left by the previous session
                    // is therefore reported as "comeBackStorePage".
                    switch (_comeBackSource)
                    {
                    case ComeBackSource.StorePage:
                        action = "comeBackStorePage";
                        break;
                    case ComeBackSource.StoreApp:
                        action = "comeBackStore";
                        break;
                    case ComeBackSource.InstalledApp:
                        action = "comeBackApp";
                        break;
                    }

                    SendAnalytics(
                        eventName,
                        action,
                        appKey,
                        tagKey
                    );
                }

                CPMgLocalPrefs.DeleteKey(_openLinkEventPrefsKey, false);
                CPMgLocalPrefs.DeleteKey(_openLinkAppPrefsKey, false);
                CPMgLocalPrefs.DeleteKey(_openLinkTagPrefsKey, false);
                CPMgLocalPrefs.DeleteKey(_openLinkTimePrefsKey, false);
                CPMgLocalPrefs.TriggerSaveToFile();
            }
        }

        /// <summary>
        /// Marks the return source as StoreApp. SendAnalytics writes the open record before
        /// Application.OpenURL leaves the game.
        /// </summary>
        void OpenStore(AppIdentifierInfo appInfo, string analyticsEventName, CyreDorReferalsSource referalsSource)
        {
            _comeBackSource = ComeBackSource.StoreApp;
            _waitForStorePageToBeClosed = false;

            SendAnalytics(
                analyticsEventName,
                "openStore",
                appInfo.tag,
                appInfo.tag
            );
            
            string uri = string.Empty;

            uri = MgCommonUtils.GetAppStoreUri(appInfo.appId, referalsSource);

            Application.OpenURL(uri);
        }

        void RegisterComebackFromStore()
        {
            SendComeBackAnalytics();

            EventHandler eventHandler = ReturnFromStore;
            if (eventHandler != null)
                eventHandler(this, new EventArgs());
        }

        /// <summary>
        /// Order matters here. The prefs keys must exist before SendComeBackAnalytics reads any
        /// record left when the previous session ended while away, and the table is built from
        /// saved data before any lookup.
        /// </summary>
        protected override void DoAwake()
        {
            _state = AppsIdentifiersState.CreateInstanceFromSavedData();

            UpdateAppLinks();

            string s = "openLink";

            _openLinkEventPrefsKey = CPMgLocalPrefs.CreateKey(s + "Event");
            _openLinkAppPrefsKey = CPMgLocalPrefs.CreateKey(s + "App");
            _openLinkTagPrefsKey = CPMgLocalPrefs.CreateKey(s + "Tag");
            _openLinkTimePrefsKey = CPMgLocalPrefs.CreateKey(s + "Time");

            SendComeBackAnalytics();

            _rsKey = AnalyticsKey.Create(new RennoviaAnalyticsKey("ai", "configVersion"));
            
            _remoteUpdateHandler = HandleRemoteUpdate;
            RemoteSettings.Updated += _remoteUpdateHandler;
        }

        /// <summary>
        /// A resume with a pending open counts as a come-back; a pause alone only updates the flag.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            _applicationIsPaused = pause;

            if (!pause && _waitForComeBack && !_waitForStorePageToBeClosed)
                RegisterComebackFromStore();
        }

        protected override void DoDestroy()
        {
            if (_remoteUpdateHandler != null)
                RemoteSettings.Updated -= _remoteUpdateHandler;
        }
    }
}
