/*
 * Downloads versioned audio asset bundles from file storage and keeps the loaded ones in memory. A
 * version table (AudioVersions_r1) maps the running app version and a bundle name to a bundle
 * version. GetAssetBundle turns that version into a storage path and answers from the RAM cache or
 * from a download already under way when it can. Otherwise it starts a new DownloadingProgress,
 * whose completion handler sends analytics and fills the RAM cache. Init picks the newer of the
 * built-in table and the one saved in prefs, then listens to RemoteSettings, whose updates can
 * fetch a newer table, save it and set isUpdated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RestClient =  RESTClient;
using UnityEngine;

namespace RENNOVIA.FileStorage
{
    public static class AudioLoader
    {
        /// <summary>
        /// Prefs key under which OnLoadedNewConfig saves the downloaded table JSON, and from which
        /// Init reads it back.
        /// </summary>
        private const string _configversion_key = "_AL_VERSION";
        /// <summary>
        /// File name of the version table on storage; it is appended to basePath when a newer table
        /// is fetched.
        /// </summary>
        private const string _filename = "versioncontrol.json";
        /// <summary>
        /// Passed as the hash in every BundleVersion and request this class creates, so it is the
        /// same for every bundle and every version.
        /// </summary>
        private static Hash128 _hash = new Hash128(1, 1, 1, 1);

        /// <summary>
        /// Built on first read and kept in the backing field; the null-or-empty check means each of
        /// the three event names is computed only once.
        /// </summary>
        private static string _event_start_loading => string.IsNullOrEmpty(__event_start_loading) ?
            __event_start_loading = new RennoviaAnalyticsKey("al", "start").SetStore().ToString() : __event_start_loading;
        private static string __event_start_loading = null;

        private static string _event_finish_loading => string.IsNullOrEmpty(__event_finish_loading) ?
            __event_finish_loading = new RennoviaAnalyticsKey("al", "finish").SetStore().ToString() : __event_finish_loading;
        private static string __event_finish_loading = null;

        private static string _event_failed_loading => string.IsNullOrEmpty(__event_failed_loading) ?
            __event_failed_loading = new RennoviaAnalyticsKey("al", "failed").SetStore().ToString() : __event_failed_loading;
        private static string __event_failed_loading = null;

        /// <summary>
        /// Downloads still in progress, keyed by request URL, so that callers asking for the same
        /// path share one DownloadingProgress.
        /// </summary>
        private static Dictionary<string, DownloadingProgress> _allDownloadingProgresses =
            new Dictionary<string, DownloadingProgress>(10);

        /// <summary>
        /// The active version table. It is null until Init runs, and OnLoadedNewConfig replaces it
        /// when a newer one arrives.
        /// </summary>
        private static AudioVersions_r1 _audioVersions = null;
        /// <summary>
        /// Bundles loaded in this session, filled by OnBundleDownloaded and checked by name before
        /// any request is built.
        /// </summary>
        private static AssetBundleCache _assetBundleRAMCache = new AssetBundleCache();
        /// <summary>
        /// isInited stops Init from running twice. isUpdated becomes true only once RemoteSettings
        /// confirms the table is current or a newer table has been loaded.
        /// </summary>
        public static bool isInited { get; private set; }
        public static bool isUpdated { get; private set; }

        /// <summary>
        /// Storage folder for audio files, e.g.
        /// "app-files/release/&lt;appTag&gt;/&lt;appStore&gt;/audio/". Reading it also runs
        /// Client.Init through AppFilesContainer.
        /// </summary>
        private static string basePath
        {
            get
            {
                string path = Client.AppFilesContainer + "/";
                path += "release/";
                path += $"{AppSettings.instance.appInfo.appTag}/";
                path += $"{PrjSettings.instance.activePlatformSettings.appStore}/";
                path += "audio/";
                return path;
            }
        }

        /// <summary>
        /// Load latest version of the bundle from file storage.
        /// If load error occurred it will try again (amount of attempts and delay between them are given by parameters)
        /// </summary>
        /// <param name="bundleName">Name of asset bundle. should be the same as set in bundle</param>
        public static DownloadingProgress GetAssetBundle(string bundleName, int attempts = 120, float attemptsDelay = 5f)
        {
            // Once Init has run it returns at once, so a null table after this call means no table
            // could be found.
            if (_audioVersions == null) Init();

            if (string.IsNullOrEmpty(bundleName))
            {
                Debug.LogError("AudioLoader: GetAssetBundle(): Loading error!!! Bundle name is empty.");
                return null;
            }

            if (_audioVersions == null)
            {
                Debug.LogError("AudioLoader: GetAssetBundle(): Loading error!!! Can't init AL version file.");
                return null;
            }

            // -1 means either the running app version or this bundle name is missing from the
            // table.
            int version = GetBundleVersion(bundleName);
            if (version < 0)
            {
                Debug.LogError($"AudioLoader: GetAssetBundle(): Loading error!!! No version for bundle '{bundleName}'.");
                return null;
            }

            // Only the name and the fixed hash are set; the other two fields are left null and 0.
            var bundleVersion = new BundleVersion(bundleName, null, _hash.ToString(), 0);

            // The RAM lookup uses the name only, so a newer version number in the table does not
            // replace a bundle already loaded in this session.
            var ramData = _assetBundleRAMCache.Get(bundleName);
            if (ramData != null)
            {
                Debug.Log("AudioLoader: GetAssetBundle: Bundle is in RAM memory: " + bundleName);
                return new DownloadingProgress(bundleVersion, ramData);
            }

            // For bundle "music" at version 3 this gives basePath + "music_3", so each version is
            // stored as its own file.
            var path = basePath + bundleName + "_" + version;
            var pathWithoutDir = bundleName + "_" + version;
            // The factory goes to DownloadingProgress together with the attempt count and the
            // delay. The first request is built here so its URL can be checked and used as the
            // key.
            Func<RestClient.RestRequest> createRestRequestFunc = () => { return CreateRestRequest(path, _hash, 0); };
            var restRequest = createRestRequestFunc();
            if (restRequest == null || restRequest.Request == null || string.IsNullOrEmpty(restRequest.Request.url))
            {
                Debug.LogError("AudioLoader: GetAssetBundle: Can't create request for bundle: " + pathWithoutDir);
                return null;
            }

            DownloadingProgress loadingProgress = null;
            // Keying by URL lets concurrent callers for the same versioned path share one download
            // instead of starting two.
            if (_allDownloadingProgresses.TryGetValue(restRequest.Request.url, out loadingProgress))
            {
                // A null or finished entry is stale and is dropped so that a new download can start.
                if (loadingProgress == null || loadingProgress.isDone)
                    _allDownloadingProgresses.Remove(restRequest.Request.url);
                else
                {
                    Debug.Log("AudioLoader: GetAssetBundle: Bundle is in loading process : " + bundleName);
                    return loadingProgress;
                }
            }

            Debug.Log("AudioLoader: GetAssetBundle: Start loading bundle " + bundleName);
            var newDownloadingProgress = new DownloadingProgress(restRequest, bundleVersion, createRestRequestFunc, attempts, attemptsDelay);
            // The handler delegate is created once and stored, so every download subscribes the
            // same instance.
            if (_onComplitedContainer == null) _onComplitedContainer = OnBundleDownloaded;
            newDownloadingProgress.OnComplited += _onComplitedContainer;
            // Only unfinished downloads are tracked; one that is already done when constructed is
            // returned without an entry.
            if (!newDownloadingProgress.isDone)
                _allDownloadingProgresses.Add(restRequest.Request.url, newDownloadingProgress);
            // Loads flagged isLoadedFromCache send no start event, and OnBundleDownloaded skips
            // the finish event for them in the same way.
            if (!newDownloadingProgress.isLoadedFromCache)
                GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_event_start_loading, new Dictionary<string, object>
                {
                    {"bundle_name", bundleName},
                    {"bundle_version", version},
                    {"start_time", newDownloadingProgress.StartTimeUTC.ToString("yy.MM.dd.HH:mm:ss") }
                });

            return newDownloadingProgress;
        }

        /// <summary>
        /// Starts from the table in the AudioVersionsEditor asset and switches to the one saved in
        /// prefs only when its VersionOfFile is strictly higher. For example, asset 5 with prefs 7
        /// gives 7, while asset 5 with prefs 5 keeps the asset.
        /// </summary>
        public static void Init()
        {
            if(isInited) return;

            _audioVersions = AudioVersionsEditor.instance.audioVersions;
            string val = null;
            if (MgLocalPrefs.instance.GetValue(_configversion_key, ref val))
            {
                AudioVersions_r1 cVersions = JsonUtility.FromJson<AudioVersions_r1>(val);
                if (cVersions != null)
                {
                    if (_audioVersions == null || _audioVersions.VersionOfFile < cVersions.VersionOfFile)
                    {
                        _audioVersions = cVersions;
                        Debug.Log("Loaded AL config file from prefs");
                    }
                }
            }

            // The handler is only subscribed, not called, so the remote version check waits for
            // the next RemoteSettings update and isUpdated stays false until then.
            UnityEngine.RemoteSettings.Updated += UpdateRemoteSettingsValue;

            // With the flag set, later calls return at the top, so the handler is subscribed only
            // once.
            isInited = true;

            Debug.Log("AudioLoader: Init: Current AL config file version: " + _audioVersions.VersionOfFile);
        }

        /// <summary>
        /// Compares the remote table version with the active one. With active 3, a remote value of
        /// 4 starts a download of versioncontrol.json and returns, leaving isUpdated to
        /// OnLoadedNewConfig. A remote value of 3 or lower marks the table as current. If the key
        /// is absent, nothing changes.
        /// </summary>
        private static void UpdateRemoteSettingsValue()
        {
            const int defaultValue = 0;
            string rsKey = new RennoviaAnalyticsKey("al", "configVersion").SetStore().ToString();
            
            if (!UnityEngine.RemoteSettings.HasKey(rsKey)) return;

            if (UnityEngine.RemoteSettings.GetInt(rsKey, defaultValue) > _audioVersions.VersionOfFile)
            {
                Debug.Log("Detected new version of AL config file: Start loading...");
                const FileLoader.LoadSet ls = FileLoader.LoadSet.AUDIO_LOADER;
                if (_callback == null) _callback = OnLoadedNewConfig;
                FileLoader.GetTextBlob(ls, _callback, basePath + _filename);
                return;
            }

            Debug.Log("AL used newest version of AL config file");
            isUpdated = true;
        }

        /// <summary>
        /// Cached delegate for OnLoadedNewConfig, so repeated updates pass the same instance.
        /// </summary>
        private static System.Action<RestClient.RestResponse> _callback;
        /// <summary>
        /// Checks the downloaded table step by step, logging and keeping the current table on any
        /// failure: a response error, an empty body, no '{', null VersionsInfo, or a VersionOfFile
        /// below the active one. An equal version is accepted.
        /// </summary>
        private static void OnLoadedNewConfig(RestClient.RestResponse response)
        {
            if (response.IsError)
            {
                Debug.LogError($"AudioLoader: OnLoadedNewConfig(): Load error! { response.ErrorMessage } " +
                    $"\nUrl: '{response.Url}'");
                return;
            }

            string content = response.Content;
            if (string.IsNullOrEmpty(content))
            {
                Debug.LogError($"AudioLoader: OnLoadedNewConfig(): Load error! no data! Check content !" +
                    $"\nUrl: '{response.Url}'");
                return;
            }

            int jsonStart = content.IndexOf('{');
            if (jsonStart < 0)
            {
                Debug.LogError($"AudioLoader: OnLoadedNewConfig(): Load error! no data! Check content !" +
                    $"\nUrl: '{response.Url}'");
                return;
            }

            // Anything before the first '{' is dropped so the JSON parser sees an object at the
            // start; this trimmed text is also what gets saved.
            content = content.Substring(jsonStart);
            AudioVersions_r1 newVersion = JsonUtility.FromJson<AudioVersions_r1>(content);
            if (newVersion.isEmpty())
            {
                Debug.LogError($"AudioLoader: OnLoadedNewConfig(): Load error! no data! Check content !" +
                    $"\nUrl: '{response.Url}'");
                return;
            }

            if (newVersion.VersionOfFile < _audioVersions.VersionOfFile)
            {
                Debug.LogError($"AudioLoader: OnLoadedNewConfig(): Load error! File loaded but it has older version!" +
                    $"\nUrl: '{response.Url}'");
                return;
            }

            _audioVersions = newVersion;

            // Saving the JSON lets Init choose this table on the next launch when it beats the
            // built-in one; Save(true) is called right after SetValue.
            MgLocalPrefs.instance.SetValue(_configversion_key, content);
            MgLocalPrefs.instance.Save(true);

            Debug.Log("AudioLoader: OnLoadedNewConfig(): config was loaded and updated. Now version is: " + _audioVersions.VersionOfFile);

            isUpdated = true;
        }

        private static DownloadingProgress.OnComplitedContainer _onComplitedContainer;
        /// <summary>
        /// Called when a download ends. A non-null result counts as success and is stored in the
        /// RAM cache under the progress name. Otherwise a failure event with the last response code
        /// is sent, whether or not isLoadedFromCache is set.
        /// </summary>
        private static void OnBundleDownloaded(DownloadingProgress downloadingProgress)
        {
            if (downloadingProgress.result != null)
            {
                if (!downloadingProgress.isLoadedFromCache)
                    GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_event_finish_loading, new Dictionary<string, object>
                    {
                        {"bundle_name", downloadingProgress.name},
                        {"start_time", downloadingProgress.StartTimeUTC.ToString("yy.MM.dd.HH:mm:ss")},
                        {"past_time", downloadingProgress.TimePastInSeconds},
                        {"past_attempts", downloadingProgress.AttemptsPast},
                        {"connection_quality", downloadingProgress.ConnectionQuality}
                    });
                _assetBundleRAMCache.Add(downloadingProgress.name, downloadingProgress.result);
            }
            else
            {
                GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(_event_failed_loading, new Dictionary<string, object>
                {
                    {"bundle_name", downloadingProgress.name},
                    {"start_time", downloadingProgress.StartTimeUTC.ToString("yy.MM.dd.HH:mm:ss")},
                    {"past_time", downloadingProgress.TimePastInSeconds},
                    {"past_attempts", downloadingProgress.AttemptsPast},
                    {"connection_quality", downloadingProgress.ConnectionQuality},
                    {"last_response_code", downloadingProgress.responseCode}
                });
            }
        }

        /// <summary>
        /// Finds the first table entry whose app version equals the running one, then the first
        /// bundle with exactly this name, and returns its version, or -1 if nothing matches. It
        /// throws if the app's bundleVersion string does not parse as a System.Version.
        /// </summary>
        private static int GetBundleVersion(string bundleName)
        {
            if (_audioVersions == null || _audioVersions.VersionsInfo == null) return -1;
            System.Version curVer = new System.Version(AppSettings.instance.appInfo.bundleVersion);
            // A two-part app version has Build -1 and counts as build 0, so "1.2" matches "1.2.0".
            curVer = new System.Version(curVer.Major, curVer.Minor, Mathf.Max(curVer.Build, 0));
            foreach (var appVerInfo in _audioVersions.VersionsInfo)
            {
                if (appVerInfo.GetAppVersion == curVer)
                {
                    foreach (var bInfo in appVerInfo.BundleVersions)
                    {
                        if (bInfo.Name == bundleName)
                        {
                            return bInfo.Version;
                        }
                    }
                }    
            }

            return -1;
        }

        /// <summary>
        /// Returns a request object rather than sending it with a callback, so the caller can read
        /// its URL before handing it on.
        /// </summary>
        private static RestClient.RestRequest CreateRestRequest(string path, Hash128 hash128, uint crc)
        {
            return FileLoader.GetAssetBundleRequest(
                FileLoader.LoadSet.AUDIO_LOADER,
                path,
                hash128, crc);
        }
    }

}
