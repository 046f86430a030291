// Stand-in for the Azure storage library's client: Create(account, key, version) and its BlobService, reading blobs from the address in StorageServicesSettings.azureBlobEndpoint with the x-ms-version header; the listing's blob properties, of which the code reads none.
using System;
using OVH.StorageServices;
using RESTClient;
using StorageServices;

namespace Azure.StorageServices
{
    public sealed class StorageServiceClient : RestClient
    {
        private readonly string version;

        private StorageServiceClient(string version) { this.version = version; }

        /// <summary>The account and key identify the account and sign authorised calls; the blobs read here are public, so reads go anonymously to the configured address.</summary>
        public static StorageServiceClient Create(string account, string key, string version)
        {
            return new StorageServiceClient(version);
        }

        public override string Url { get { return StorageServicesSettings.instance.azureBlobEndpoint; } }

        protected internal override void AddHeaders(RestRequest request)
        {
            if (!string.IsNullOrEmpty(version)) request.AddHeader("x-ms-version", version);
        }

        public BlobService GetBlobService() { return new BlobService(this); }
    }

    public sealed class BlobService : StorageServiceBase
    {
        internal BlobService(StorageServiceClient client) : base(client) { }
    }

    [Serializable]
    public class BlobProperties { }
}
