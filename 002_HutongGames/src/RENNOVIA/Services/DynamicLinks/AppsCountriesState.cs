/*
 * Stores per-app country rules as JSON through MgBaseJSONData. CreateInstanceFromSavedData tries a
 * saved file under persistentDataPath, then a Resources text asset, then an empty instance. One
 * asset name, built from the revision constant, names the local file, the resource and the remote
 * file under the app config container. The apps dictionary indexes the rules by tag on first read,
 * and SaveToFile writes back to the local path.
 */
using System;
using System.Collections.Generic;
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;

namespace RENNOVIA.Services.DynamicLinks
{

    [Serializable]
    public class AppsCountriesState : MgBaseJSONData<AppsCountriesState>
    {
        /// <summary>
        /// The revision ends the asset name, appscountriesstate-1, so changing it points the local,
        /// resource and remote paths at new files.
        /// </summary>
        private const int _revision = 1;
        private static string _localUri;
        private static string _remoteUri;
        private static string __assetName;
        [SerializeField]
        private string _schemaVersion = "20181211";
        [SerializeField]
        private int _codeVersion;
        [SerializeField]
        private List<AppCountriesInfo> _apps = new List<AppCountriesInfo>();
        private Dictionary<string, AppCountriesInfo> _appsDictionary;

        public static string localUri
        {
            get
            {
                if (_localUri == null)
                {
                    // Built once and cached, as svc-dynamic-links/appscountriesstate-1.json under
                    // persistentDataPath.
                    _localUri = Application.persistentDataPath + "/svc-dynamic-links/" + _assetName + ".json";
                }
                return _localUri;
            }
        }

        public static string remoteUri
        {
            get
            {
                if (string.IsNullOrEmpty(_remoteUri))
                {
                    _remoteUri = RENNOVIA.FileStorage.Client.AppConfigContainer + "/release/" + _assetName + ".json";
                }
                return _remoteUri;
            }
        }

        private static string _assetName
        {
            get
            {
                string result = default(string);
                if ((result = __assetName) == null)
                {
                    result = (__assetName = "appscountriesstate-" + _revision.ToString());
                }
                return result;
            }
        }

        public static AppsCountriesState CreateInstanceFromSavedData()
        {
            AppsCountriesState appsCountriesState = null;
            string path = localUri;
            if (!string.IsNullOrEmpty(path))
            {
                // The saved file wins over the bundled resource. If reading it yields null, the
                // resource is tried next.
                if (System.IO.File.Exists(path))
                {
                    appsCountriesState = MgBaseJSONData<AppsCountriesState>.CreateFromFile(path);
                }
            }
            if (appsCountriesState == null)
            {
                path = "svc-dynamic-links/" + _assetName;
                // Resources.Load takes a path without extension, relative to a Resources folder.
                // An asset with empty text is treated as missing.
                TextAsset textAsset = Resources.Load<TextAsset>(path);
                if (textAsset != null && !string.IsNullOrEmpty(textAsset.text))
                {
                    appsCountriesState = MgBaseJSONData<AppsCountriesState>.CreateFromString(textAsset.text);
                }
            }
            if (appsCountriesState == null)
            {
                // The fallback has codeVersion 0 and no apps, so every tag lookup misses.
                CrossLogger.LogErrorMsg("AppsCountriesState", "can not find source file; init empty instance, v 0");
                return new AppsCountriesState();
            }
            // path shows which source won, the saved file or the resource.
            AppsCountriesController.Log("init v ", appsCountriesState.codeVersion, " from ", path);
            return appsCountriesState;
        }

        public int codeVersion
        {
            get
            {
                return _codeVersion;
            }
        }
        public Dictionary<string, AppCountriesInfo> apps
        {
            get
            {
                if (_appsDictionary != null)
                {
                    return _appsDictionary;
                }
                _appsDictionary = new Dictionary<string, AppCountriesInfo>();
                foreach (AppCountriesInfo item in _apps)
                {
                    // Blank tags are skipped, and for a repeated tag the first entry wins. The
                    // dictionary is built only once, so later changes to _apps are not reflected.
                    if (!string.IsNullOrEmpty(item.tag) && !_appsDictionary.ContainsKey(item.tag))
                    {
                        _appsDictionary.Add(item.tag, item);
                    }
                }
                return _appsDictionary;
            }
        }

        public bool SaveToFile()
        {
            string path = Application.persistentDataPath + "/svc-dynamic-links";
            if (!System.IO.Directory.Exists(path))
            {
                // The folder is created first, so that writing to localUri, which lives inside it,
                // can succeed.
                System.IO.Directory.CreateDirectory(path);
            }
            return SaveToFile(localUri, true);
        }
    }
}
