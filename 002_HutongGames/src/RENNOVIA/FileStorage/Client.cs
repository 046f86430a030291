/*
 * Chooses which storage backend, Azure or OVH, serves each kind of file: default, shell, audio
 * loader and cross-promo. Init reads the choices from app settings, lets saved prefs override the
 * default, audio loader and cross-promo choices, then applies RemoteSettings values and subscribes
 * to later updates. Each public getter calls Init first, so the first access to any of them does
 * the setup. Remote changes are saved to prefs under the same keys, so Init reapplies them on
 * later launches. Clients and services are created lazily, once each, and shared by every set that
 * selects them.
 */
using System;
using OVH.StorageServices;
using Azure.StorageServices;
using UnityEngine;

namespace RENNOVIA.FileStorage
{
    public static class Client
    {
        /// <summary>
        /// Each key serves both as the prefs key and the RemoteSettings key; all three are built
        /// once, on first read.
        /// </summary>
        private static string defaultServerKey
        {
            get
            {
                if (string.IsNullOrEmpty(_defaultServerKey))
                {
                    _defaultServerKey = new RennoviaAnalyticsKey
                        ("ss", "ssSrv").SetStore().ToString();
                }

                return _defaultServerKey;
            }
        }

        private static string alServerKey
        {
            get
            {
                if (string.IsNullOrEmpty(_alServerKey))
                {
                    _alServerKey = new RennoviaAnalyticsKey
                        ("ss", "alSrv").SetStore().ToString();
                }

                return _alServerKey;
            }
        }

        private static string cpServerKey
        {
            get
            {
                if (string.IsNullOrEmpty(_cpServerKey))
                {
                    _cpServerKey = new RennoviaAnalyticsKey
                        ("ss", "cpSrv").SetStore().ToString();
                }

                return _cpServerKey;
            }
        }

        private static string _defaultServerKey = string.Empty;
        private static string _alServerKey = string.Empty;
        private static string _cpServerKey = string.Empty;

        #region Storages management

        private static CyreDorStorageServices _defaultStorageService;
        private static CyreDorStorageServices _shellStorageService;
        private static CyreDorStorageServices _alStorageService;
        private static CyreDorStorageServices _cpStorageService;

        /// <summary>
        /// Each property reads the current selection field, so a remote change affects later calls;
        /// any value other than Azure or OVH falls back to Azure.
        /// </summary>
        private static RESTClient.RestClient defaultClient => GetStorageClient(_defaultStorageService);
        private static RESTClient.RestClient audioLoaderClient => GetStorageClient(_alStorageService);
        private static RESTClient.RestClient crossPromotionClient => GetStorageClient(_cpStorageService);
        private static RESTClient.RestClient GetStorageClient(CyreDorStorageServices service)
        {
            Init();
            switch (service)
            {
                case CyreDorStorageServices.Azure: return azureClient;
                case CyreDorStorageServices.OVH: return ovhClient;
                default: return azureClient;
            }
        }

        /// <summary>
        /// These getters resolve the service from the selection field on every read rather than
        /// caching it, so a RemoteSettings update changes which backend later loads use.
        /// </summary>
        public static StorageServiceBase StorageService
        {
            get
            {
                Init();
                return GetStorageService(_defaultStorageService);
            }
        }

        public static StorageServiceBase StorageServiceForShell
        {
            get
            {
                Init();
                return GetStorageService(_shellStorageService);
            }
        }

        public static StorageServiceBase StorageServiceForAudioLoader
        {
            get
            {
                Init();
                return GetStorageService(_alStorageService);
            }
        }

        public static StorageServiceBase StorageServiceForCrossPromo
        {
            get
            {
                Init();
                return GetStorageService(_cpStorageService);
            }
        }

        /// <summary>
        /// Maps the enum to one shared service instance; any value other than Azure or OVH gets the
        /// Azure blob service.
        /// </summary>
        public static StorageServiceBase GetStorageService(CyreDorStorageServices service)
        {
            Init();
            switch (service)
            {
                case CyreDorStorageServices.Azure: return azureBlobService;
                case CyreDorStorageServices.OVH: return ovhStorageService;
                default: return azureBlobService;
            }
        }

        #endregion

        #region Containers

        /// <summary>
        /// The container names are fixed; the Init call only ensures storage selection is set up
        /// before any path is built from them.
        /// </summary>
        public static string AppConfigContainer
        {
            get
            {
                Init();
                return "app-config";
            }
        }

        public static string AppCommunicationContainer
        {
            get
            {
                Init();
                return "app-communication";
            }
        }

        public static string AppFilesContainer
        {
            get
            {
                Init();
                return "app-files";
            }
        }

        #endregion

        #region Azure Storage

        private static Azure.StorageServices.StorageServiceClient _azureClient = null;
        public static Azure.StorageServices.StorageServiceClient azureClient
        {
            get
            {
                Init();
                if (_azureClient == null)
                {
                    // Created once and reused by every set that selects Azure.
                    _azureClient = Azure.StorageServices.StorageServiceClient
                        .Create(
                        "YOUR_STORAGE_ACCOUNT",
                        "YOUR_STORAGE_ACCOUNT_KEY",
                        "2017-04-17");
                }

                return _azureClient;
            }
        }

        private static BlobService _azureBlobService = null;
        public static BlobService azureBlobService
        {
            get
            {
                Init();
                if (_azureBlobService == null)
                {
                    // Built from azureClient, so reading this also creates the client if needed.
                    _azureBlobService = azureClient.GetBlobService();
                }

                return _azureBlobService;
            }
        }

        #endregion

        #region OVH Storage

        private static OVH.StorageServices.StorageServiceClient _ovhClient = null;
        public static OVH.StorageServices.StorageServiceClient ovhClient
        {
            get
            {
                Init();
                if (_ovhClient == null)
                {
                    _ovhClient = OVH.StorageServices.StorageServiceClient.Create();
                }

                return _ovhClient;
            }
        }

        private static OVH.StorageServices.StorageService _ovhStorageService = null;
        public static OVH.StorageServices.StorageService ovhStorageService
        {
            get
            {
                Init();
                if (_ovhStorageService == null)
                {
                    // Built from ovhClient, so the client is created first if needed.
                    _ovhStorageService = ovhClient.GetBlobService();
                }

                return _ovhStorageService;
            }
        }

        #endregion

        private static bool _isInited = false;

        /// <summary>
        /// Order matters: app settings first, then prefs, then RemoteSettings, each overriding the
        /// one before. The shell choice comes only from app settings. The flag is set at the very
        /// end.
        /// </summary>
        public static void Init()
        {
            if (_isInited) return;

            _defaultStorageService = AppSettings.instance.FileStorage.defaultStorage;
            _alStorageService = AppSettings.instance.FileStorage.StorageForAudioLoader;
            _cpStorageService = AppSettings.instance.FileStorage.StorageForCrossPromo;
            _shellStorageService = AppSettings.instance.FileStorage.StorageForShell;

            // Prefs hold the int values saved by ProcessRemoteSettingsValue after an earlier
            // RemoteSettings update.
            if (MgLocalPrefs.instance.HasKey(defaultServerKey))
            {
                int val = 0;
                MgLocalPrefs.instance.GetInt(defaultServerKey, ref val);
                _defaultStorageService = (CyreDorStorageServices)val;
            }

            if (MgLocalPrefs.instance.HasKey(alServerKey))
            {
                int val = 0;
                MgLocalPrefs.instance.GetInt(alServerKey, ref val);
                _alStorageService = (CyreDorStorageServices)val;
            }

            if (MgLocalPrefs.instance.HasKey(cpServerKey))
            {
                int val = 0;
                MgLocalPrefs.instance.GetInt(cpServerKey, ref val);
                _cpStorageService = (CyreDorStorageServices)val;
            }

            // Applied immediately as well as on later updates, so values already present in
            // RemoteSettings win over prefs during this call.
            UnityEngine.RemoteSettings.Updated += UpdateRemoteSettingsValues;
            UpdateRemoteSettingsValues();

            Debug.Log("Client: Init: Current storage services: " +
                $"Default: { _defaultStorageService.ToString() }; " +
                $"Audio Loader: { _alStorageService.ToString() }; " +
                $"Cross Promo: { _cpStorageService.ToString() }.");

            _isInited = true;
        }

        private static void UpdateRemoteSettingsValues()
        {
            ProcessRemoteSettingsValue(defaultServerKey, ref _defaultStorageService);
            ProcessRemoteSettingsValue(alServerKey, ref _alStorageService);
            ProcessRemoteSettingsValue(cpServerKey, ref _cpStorageService);
        }

        /// <summary>
        /// Updates the given field through ref. Values not defined in the enum are rejected, and a
        /// value equal to the current one is ignored. Otherwise the field changes and the int is
        /// saved in prefs; e.g. with Azure current, a received OVH value switches to OVH and stores
        /// it.
        /// </summary>
        private static void ProcessRemoteSettingsValue(string rsKey, ref CyreDorStorageServices valueStorage)
        {
            if (UnityEngine.RemoteSettings.HasKey(rsKey))
            {
                int currentValue = (int)valueStorage;
                int receivedValue = UnityEngine.RemoteSettings.GetInt(rsKey, currentValue);

                if (!Enum.IsDefined(typeof(CyreDorStorageServices), receivedValue))
                {
                    Debug.LogError($"Client: Received new storage service value from RemoteSettings; value is unsuitable. " +
                        $"Key = { rsKey } value = { receivedValue }.");
                    return;
                }

                if (receivedValue == currentValue)
                {
                    Debug.Log($"Client: Received storage service value from RemoteSettings. Value " +
                        $"is equal to the saved one; no action required. Key = { rsKey } value = { receivedValue }.");
                    return;
                }

                valueStorage = (CyreDorStorageServices)receivedValue;
                MgLocalPrefs.instance.SetInt(rsKey, receivedValue);
                Debug.Log($"Client: Updated storage service from RemoteSettings. Key = { rsKey } value = { valueStorage.ToString() }.");
            }
            else
            {
                Debug.Log($"Client: RemoteSettings does not contain key = { rsKey }.");
            }
        }
    }
}
