// Stand-in only: the storage library's settings asset (Resources/Settings/StorageServicesSettings.asset.json): the addresses of the Azure blob endpoint and of the OVH object-storage endpoint, pointing at the local storage server.
using UnityEngine;

namespace StorageServices
{
    public class StorageServicesSettings : ScriptableObject
    {
        private const string path = "Settings/StorageServicesSettings";
        private static StorageServicesSettings _instance;

        /// <summary>Base address of the Azure blob service, e.g. http://127.0.0.1:10000/ (blobs are read at &lt;address&gt;&lt;container&gt;/&lt;blob&gt;).</summary>
        public string azureBlobEndpoint;

        /// <summary>Base address of the OVH object storage, in the same form.</summary>
        public string ovhEndpoint;

        /// <summary>The asset, loaded once (again after an engine reset); a host may change its addresses at run time.</summary>
        public static StorageServicesSettings instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Resources.Load<StorageServicesSettings>(path);
                    if (_instance == null)
                    {
                        Debug.LogError("StorageServices: no settings at Resources/" + path + ".asset.json; storage requests have no address.");
                        _instance = CreateInstance<StorageServicesSettings>();
                    }
                }
                return _instance;
            }
        }
    }
}
