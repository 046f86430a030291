// Stand-in for the storage library's service base (Azure's BlobService and OVH's StorageService): GETs a blob by its path (container/blob...) from the client's address and hands the reply to the callback as text, JSON, XML, texture, audio clip, bytes or asset bundle.
using System;
using System.IO;
using RESTClient;
using UnityEngine;
using UnityEngine.Networking;

namespace OVH.StorageServices
{
    public abstract class StorageServiceBase
    {
        private readonly RestClient client;

        protected StorageServiceBase(RestClient client) { this.client = client; }

        public void GetTextBlob(Action<RestResponse> callback, string resourcePath) { Send(UnityWebRequest.Get(Url(resourcePath)), r => r.GetText(callback)); }
        public void GetJsonBlob<T>(Action<IRestResponse<T>> callback, string resourcePath) { Send(UnityWebRequest.Get(Url(resourcePath)), r => r.GetJson(callback)); }
        public void GetJsonArrayBlob<T>(Action<IRestResponse<T[]>> callback, string resourcePath) { Send(UnityWebRequest.Get(Url(resourcePath)), r => r.GetJsonArray(callback)); }
        public void GetXmlBlob<T>(Action<IRestResponse<T>> callback, string resourcePath) { Send(UnityWebRequest.Get(Url(resourcePath)), r => r.GetXml(callback)); }
        public void GetImageBlob(Action<IRestResponse<Texture>> callback, string resourcePath) { Send(UnityWebRequestTexture.GetTexture(Url(resourcePath)), r => r.GetTexture(callback)); }

        public void GetAudioBlob(Action<IRestResponse<AudioClip>> callback, string resourcePath)
        {
            Send(UnityWebRequestMultimedia.GetAudioClip(Url(resourcePath), AudioTypeOf(resourcePath)), r => r.GetAudioClip(callback));
        }

        /// <summary>The raw bytes; the default empty path asks for the service's root.</summary>
        public void GetBlob(Action<IRestResponse<byte[]>> callback, string resourcePath = "") { Send(UnityWebRequest.Get(Url(resourcePath)), r => r.GetBytes(callback)); }

        public void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback, string resourcePath) { GetAssetBundle(callback, resourcePath, 0u); }

        public void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback, string resourcePath, uint crc)
        {
            Send(UnityWebRequestAssetBundle.GetAssetBundle(Url(resourcePath), crc), r => r.GetAssetBundle(callback));
        }

        /// <summary>Versioned forms: the bundle is kept in the engine's bundle cache under that version and read from it next time.</summary>
        public void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback, string resourcePath, uint version, uint crc)
        {
            Send(UnityWebRequestAssetBundle.GetAssetBundle(Url(resourcePath), version, crc), r => r.GetAssetBundle(callback));
        }

        public void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback, string resourcePath, Hash128 hash, uint crc)
        {
            Send(UnityWebRequestAssetBundle.GetAssetBundle(Url(resourcePath), hash, crc), r => r.GetAssetBundle(callback));
        }

        public void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback, string resourcePath, CachedAssetBundle cachedAssetBundle, uint crc)
        {
            Send(UnityWebRequestAssetBundle.GetAssetBundle(Url(resourcePath), cachedAssetBundle, crc), r => r.GetAssetBundle(callback));
        }

        /// <summary>The bundle request, not sent: the caller sends it, reads it with GetAssetBundle and disposes it.</summary>
        public RestRequest GetAssetBundleRequest(string resourcePath, Hash128 hash, uint crc)
        {
            return Request(UnityWebRequestAssetBundle.GetAssetBundle(Url(resourcePath), hash, crc));
        }

        private string Url(string resourcePath) { return client.UrlOf(resourcePath); }

        private RestRequest Request(UnityWebRequest webRequest)
        {
            var request = new RestRequest(webRequest);
            client.AddHeaders(request);
            return request;
        }

        /// <summary>Sends the request; when it is done the reply is read for the callback and the request disposed.</summary>
        private void Send(UnityWebRequest webRequest, Action<RestRequest> read)
        {
            var request = Request(webRequest);
            request.Send().completed += done =>
            {
                try { read(request); }
                finally { request.Dispose(); }
            };
        }

        private static AudioType AudioTypeOf(string path)
        {
            switch (Path.GetExtension(path ?? "").ToLowerInvariant())
            {
                case ".wav": return AudioType.WAV;
                case ".ogg": return AudioType.OGGVORBIS;
                case ".mp3": return AudioType.MPEG;
                case ".aif": case ".aiff": return AudioType.AIFF;
                default: return AudioType.UNKNOWN;
            }
        }
    }
}
