/*
 * Describes which audio bundle versions belong to each app version, and checks such a table for
 * mistakes. AudioVersions_r1 holds a file version plus one entry per app version, each listing
 * bundle names with version numbers. ErrorCheck runs the app-version checks first, then the
 * emptiness checks, then each entry's name checks, and returns the first problem found or an empty
 * string. AudioVersionsEditor loads the built-in table from a platform-named asset in Resources.
 */
using System;
using System.Text.RegularExpressions;
using FullInspector;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RENNOVIA.FileStorage
{
    [System.Serializable]
    public class AudioVersions_r1
    {
        [Tooltip("Versin of this config file")]
        public int VersionOfFile;

        public AppBundleVersion[] VersionsInfo;

        public AudioVersions_r1() { }

        /// <summary>
        /// True only when VersionsInfo is null; an empty array does not count as empty.
        /// </summary>
        public bool isEmpty()
        {
            if (this == null || this.VersionsInfo == null) return true;
            return false;
        }

        /// <summary>
        /// Check configuration for errors.
        /// </summary>
        /// <returns>Error description otherwise string empty</returns>
        public string ErrorCheck()
        {
            // CheckAppVersions passes when VersionsInfo is null, so a null array is reported by
            // the test below instead.
            string error = CheckAppVersions();
            if (!string.IsNullOrEmpty(error)) return error;

            if (VersionsInfo == null || VersionsInfo.Length < 1)
            {
                return "Empty version info!!!";
            }

            foreach (var verInfo in VersionsInfo)
            {
                if (verInfo.BundleVersions == null || verInfo.BundleVersions.Length < 1)
                {
                    return "Empty bundle version information for version: " + verInfo.AppVersion;
                }
            }

            foreach (var verInfo in VersionsInfo)
            {
                error = verInfo.CheckBundleNames();
                if (!string.IsNullOrEmpty(error)) return error;
            }

            return string.Empty;
        }

        /// <summary>
        /// Each entry must parse as a System.Version of at least 1.0, so "0.9" and "abc" fail while
        /// "1.0" passes. Duplicates are then compared by value, so "1.2.0" and "1.2.00" clash but
        /// "1.2" and "1.2.0" do not.
        /// </summary>
        public string CheckAppVersions()
        {
            if (VersionsInfo == null) return string.Empty;

            for (int i = 0; i < VersionsInfo.Length; i++)
            {
                if (string.IsNullOrEmpty(VersionsInfo[i].AppVersion))
                    return "Empty version field!";

                try
                {
                    var ver = new System.Version(VersionsInfo[i].AppVersion);
                    if (ver < new System.Version(1, 0))
                        return "Version '" + VersionsInfo[i].AppVersion + "' is not correct!";
                }
                catch (Exception)
                {
                    return "Version '" + VersionsInfo[i].AppVersion + "' is not correct!";
                }
            }

            for (int i = 0; i < VersionsInfo.Length; i++)
            {
                // The last entry is skipped because it has no later entries to compare with; this
                // way each pair is checked once.
                if ((i < VersionsInfo.Length - 1) && hasVersionCopy(VersionsInfo[i].GetAppVersion, (i + 1)))
                    return "Version '" + VersionsInfo[i].AppVersion + "' has copy!";
            }

            return string.Empty;
        }

        private bool hasVersionCopy(System.Version version, int start_index)
        {
            for (int i = start_index; i < VersionsInfo.Length; i++)
            {
                if (version == VersionsInfo[i].GetAppVersion)
                    return true;
            }

            return false;
        }

        [System.Serializable]
        public struct AppBundleVersion
        {
            [Tooltip("Version of application. Example: 1.2.0")]
            public string AppVersion;

            public BundleVersions[] BundleVersions;

            /// <summary>
            /// Parsed again on every read and throws on a bad string, which is why the parse loop
            /// above runs inside try/catch before the duplicate scan.
            /// </summary>
            public System.Version GetAppVersion => new System.Version(AppVersion);

            /// <summary>
            /// Requires BundleVersions to be non-null, which ErrorCheck tests first. For each name
            /// it checks emptiness, allowed characters and later duplicates, returning the first
            /// error.
            /// </summary>
            public string CheckBundleNames()
            {
                string error = string.Empty;
                for (int i = 0; i < BundleVersions.Length; i++)
                {
                    if (string.IsNullOrEmpty(BundleVersions[i].Name))
                        return "Empty bundle name!";
                    error = checkChars(BundleVersions[i].Name);
                    if (!string.IsNullOrEmpty(error)) return error;
                    if ((i < BundleVersions.Length - 1) && hasCopy(BundleVersions[i].Name, (i + 1)))
                        return "Bundle with name '" + BundleVersions[i].Name + "' has copy!";
                }

                return string.Empty;
            }

            private string checkChars(string str)
            {
                // Accepts one or more ASCII letters, digits or underscores; AudioLoader builds
                // storage file names from these names.
                if (Regex.IsMatch(str, @"^[a-zA-Z0-9_]+$")) return string.Empty;
                return "'" + str + "' Name must contain only letters, numbers and '_'";
            }

            private bool hasCopy(string name, int start_index)
            {
                for (int i = start_index; i < BundleVersions.Length; i++)
                {
                    // The ordinal comparison is case-sensitive, so "Music" and "music" are not
                    // treated as copies.
                    if (string.CompareOrdinal(name, BundleVersions[i].Name) == 0)
                        return true;
                }

                return false;
            }
        }

        [System.Serializable]
        public struct BundleVersions
        {
            public string Name;
            public int Version;
        }
    }

    /// <summary>
    /// Asset that holds the built-in version table edited in the inspector.
    /// </summary>
    public class AudioVersionsEditor : BaseScriptableObject<FullSerializerSerializer>
    {
        private static AudioVersionsEditor _instance;
        [ShowInInspector]
        [UnityEngine.SerializeField]
        [InspectorComment(
            "\nMake shore than you saved copy to json file.\n")]
        [InspectorName(" ")]
        [InspectorDivider]
        [InspectorOrder(100)]
        public AudioVersions_r1 audioVersions;

        private const string appConfigFolderPath = "Assets/AppConfig/";
        private const string assetName = "AudioBundleSettings";
        private const string subPath = "Settings/";

        [ShowInInspector]
        [InspectorOrder(1)]
        [NotSerialized]
        public string ErrorMessage = string.Empty;

        private bool isError => !string.IsNullOrEmpty(ErrorMessage);

        /// <summary>
        /// Loaded on first read from Resources under "Settings/" with the platform-specific asset
        /// name. If loading throws, a new instance is created and cached instead.
        /// </summary>
        public static AudioVersionsEditor instance
        {
            get
            {
                if (_instance == null)
                {
                    try
                    {
                        _instance = MgUnityHelper
                            .CreateFromResources <AudioVersionsEditor>(subPath, assetFullName, ".asset");
                    }
                    catch
                    {
                        _instance = CreateInstance<AudioVersionsEditor>();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when no instance is available.
        /// </summary>
        public static AudioVersions_r1 GetVersionConfig => instance == null ? null : instance.audioVersions;

        /// <summary>
        /// The asset name depends on the active platform, through PrjSettings.
        /// </summary>
        public static string assetFullName => PrjSettings.GetAssetNameToActivePlatform(assetName);
    }
}
