// Stand-in for the OVH object-storage client: Create() and its StorageService, reading objects from the address in StorageServicesSettings.ovhEndpoint.
using RESTClient;
using StorageServices;

namespace OVH.StorageServices
{
    public sealed class StorageServiceClient : RestClient
    {
        private StorageServiceClient() { }

        public static StorageServiceClient Create() { return new StorageServiceClient(); }

        public override string Url { get { return StorageServicesSettings.instance.ovhEndpoint; } }

        public StorageService GetBlobService() { return new StorageService(this); }
    }

    public sealed class StorageService : StorageServiceBase
    {
        internal StorageService(StorageServiceClient client) : base(client) { }
    }
}
