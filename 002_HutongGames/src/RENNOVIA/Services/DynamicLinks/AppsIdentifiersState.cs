/*
 * Stores the per-app store identifiers as JSON through MgBaseJSONData, loaded from a saved file
 * under persistentDataPath, then a Resources text asset, then an empty instance. The revision
 * constant 2 is part of the asset name appsidentifiersstate-2, which the local, resource and
 * remote paths share. Lookups by tag go through tagIdentifiers, which is built from the
 * identifiers list on first read and never serialized.
 */
using System;
using System.Collections.Generic;
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;

namespace RENNOVIA.Services.DynamicLinks
{

    [Serializable]
    public class AppsIdentifiersState : MgBaseJSONData<AppsIdentifiersState>
    {
        public const string nestedFolder = "svc-dynamic-links";
        private const int _revision = 2;
        private static string _localUri;
        private static string _remoteUri;
        private static string __assetName;
        [SerializeField]
        private string _schemaVersion = "20180124";
        [SerializeField]
        private int _codeVersion;
        [SerializeField]
        private List<AppIdentifierInfo> _identifiers = new List<AppIdentifierInfo>();
        [NonSerialized]
        private Dictionary<string, AppIdentifierInfo> _tagIdentifiers;

        public static string localUri
        {
            get
            {
                if (_localUri == null)
                {
                    // Cached on first read; the folder name matches nestedFolder.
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
                    // Rebuilt on each read while still empty, then cached.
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
                    result = (__assetName = "appsidentifiersstate-" + _revision.ToString());
                }
                return result;
            }
        }

        public static AppsIdentifiersState CreateInstanceFromSavedData()
        {
            AppsIdentifiersState appsIdentifiersState = null;
            string path = localUri;
            if (!string.IsNullOrEmpty(path))
            {
                // A saved file takes priority, and a null result from it falls back to the bundled
                // resource.
                if (System.IO.File.Exists(path))
                {
                    appsIdentifiersState = MgBaseJSONData<AppsIdentifiersState>.CreateFromFile(path);
                }
            }
            if (appsIdentifiersState == null)
            {
                path = "svc-dynamic-links/" + _assetName;
                // Uses the same base name without extension, as Resources.Load expects. Empty text
                // counts as missing.
                TextAsset textAsset = Resources.Load<TextAsset>(path);
                if (textAsset != null && !string.IsNullOrEmpty(textAsset.text))
                {
                    appsIdentifiersState = MgBaseJSONData<AppsIdentifiersState>.CreateFromString(textAsset.text);
                }
            }
            if (appsIdentifiersState == null)
            {
                // The empty fallback reports codeVersion 0 and has no identifiers.
                CrossLogger.LogErrorMsg("AppsIdentifiersState", "can not find source file; init empty instance, v 0");
                return new AppsIdentifiersState();
            }
            // path names whichever source was used, the saved file or the resource.
            AppsIdentifiersContoller.Log("init v ", appsIdentifiersState.codeVersion, " from ", path);
            return appsIdentifiersState;
        }

        public List<AppIdentifierInfo> identifiers
        {
            get
            {
                // Returns the live list, not a copy, so changes through it alter what SaveToFile
                // writes. tagIdentifiers does not see those changes once it has been built.
                return _identifiers;
            }
        }

        public Dictionary<string, AppIdentifierInfo> tagIdentifiers
        {
            get
            {
                if (_tagIdentifiers == null)
                {
                    _tagIdentifiers = new Dictionary<string, AppIdentifierInfo>();
                    for (int i = 0; i < _identifiers.Count; i++)
                    {
                        // Dictionary.Add throws ArgumentException on a repeated tag and
                        // ArgumentNullException on a null tag, and that exception reaches the
                        // caller of tagIdentifiers.
                        _tagIdentifiers.Add(_identifiers[i].tag, _identifiers[i]);
                    }
                }
                return _tagIdentifiers;
            }
        }

        public int codeVersion
        {
            get
            {
                return _codeVersion;
            }
        }

        public bool SaveToFile()
        {
            string path = Application.persistentDataPath + "/svc-dynamic-links";
            if (!System.IO.Directory.Exists(path))
            {
                // Creates the svc-dynamic-links folder before writing the file at localUri inside
                // it.
                System.IO.Directory.CreateDirectory(path);
            }
            return SaveToFile(localUri, true);
        }
    }
}
