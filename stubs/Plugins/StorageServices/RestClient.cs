// Stand-in for the REST client library's client base: the address a storage client's resource paths are appended to and the headers its requests carry.
using System;
using System.Linq;
using UnityEngine;

namespace RESTClient
{
    public abstract class RestClient
    {
        /// <summary>The service's base address, from the storage settings; empty when no address is set.</summary>
        public abstract string Url { get; }

        /// <summary>Adds the headers every request to this service carries.</summary>
        protected internal virtual void AddHeaders(RestRequest request) { }

        /// <summary>The address of a resource path (container/blob...), each segment escaped; without a base address the request fails to connect.</summary>
        internal string UrlOf(string resourcePath)
        {
            var baseUrl = Url ?? "";
            if (baseUrl.Length == 0) Debug.LogError("StorageServices: " + GetType().FullName + " has no address; set it in Resources/Settings/StorageServicesSettings.asset.json.");
            if (baseUrl.Length > 0 && !baseUrl.EndsWith("/")) baseUrl += "/";
            var path = string.Join("/", (resourcePath ?? "").TrimStart('/').Split('/').Select(Uri.EscapeDataString));
            return baseUrl + path;
        }
    }

    /// <summary>A paged result: the array and the count, with the names of their JSON fields.</summary>
    public interface INestedResults<T>
    {
        void SetArray(T[] array);
        void SetCount(uint count);
        string GetArrayField();
        string GetCountField();
    }
}
