/*
 * Declares static get, set and delete calls for private and shared string entries, each keyed by
 * name under an optional service name. As shown, both getters return null and the setters and
 * deletes have empty bodies, so callers must treat every read as missing.
 */
namespace RENNOVIA.Services.iOS {
    public static class KeyChain
    {
        /// <summary>
        /// The serviceName default for every method here.
        /// </summary>
        private const string DefaultService = "default";

        public static string GetPrivateString(string keyName, string serviceName = DefaultService)
        {
            return null;
        }

        public static string GetSharedString(string keyName, string serviceName = DefaultService)
        {
            return null;
        }

        public static void SetSharedString(string keyName, string value, string serviceName = DefaultService)
        {

        }

        public static void SetPrivateString(string keyName, string value, string serviceName = DefaultService)
        {

        }

        public static void DeleteSharedString(string keyName, string serviceName = DefaultService)
        {
        }

        public static void DeletePrivateString(string keyName, string serviceName = DefaultService)
        {
        }
    }
}
