/*
 * Routes file loads to the storage service chosen for each load set. Each public method logs the
 * request, resolves the service through Client for the given LoadSet, and forwards the path and
 * callback to it. Only GetAssetBundleRequest returns a request object instead of taking a
 * callback. The service is resolved on every call, so a storage change from RemoteSettings affects
 * later loads.
 */
using System;
using RestClient = RESTClient;
using UnityEngine;
using OVH.StorageServices;

namespace RENNOVIA.FileStorage
{
    public class FileLoader
    {
        /// <summary>
        /// Only AUDIO_LOADER, CROSS_PROMO and SHELL have their own storage choice; Default and
        /// release share the default one.
        /// </summary>
        public enum LoadSet
        {
            Default = 0,
            SHELL = 1,
            release = 2,
            AUDIO_LOADER = 5,
            CROSS_PROMO = 6,
        }

        /// <summary>
        /// Any set without its own case, including Default and release, uses Client.StorageService.
        /// </summary>
        private static StorageServiceBase GetStorageService(LoadSet loadSet)
        {
            switch (loadSet)
            {
                case LoadSet.AUDIO_LOADER: return Client.StorageServiceForAudioLoader;
                case LoadSet.CROSS_PROMO: return Client.StorageServiceForCrossPromo;
                case LoadSet.SHELL: return Client.StorageServiceForShell;
                default: return Client.StorageService;
            }
        }

        /// <summary>
        /// Fetched from the global singleton on first read and cached after that.
        /// </summary>
        private static AppState _appState;
        private static AppState appState
        {
            get
            {
                if (_appState == null)
                    _appState = GlobalSingletonBehaviour<AppState>.instance;
                return _appState;
            }
        }

        /// <summary>
        /// The text comes back through the callback; AudioLoader uses this to fetch the version
        /// table.
        /// </summary>
        public static void GetTextBlob(LoadSet loadSet, System.Action<RestClient.RestResponse> callback, string resourcePath)
        {
            Debug.Log("FileLoader:" + "GetTextBlob() " + "LoadSet: " + loadSet.ToString()
                + "; Path: " + resourcePath);
            GetStorageService(loadSet).GetTextBlob(callback, resourcePath);
        }

        /// <summary>
        /// The storage service parses the result into T; GetJsonArrayBlob below does the same for a
        /// top-level array.
        /// </summary>
        public static void GetJsonBlob<T>(LoadSet loadSet, System.Action<RestClient.IRestResponse<T>> callback, string resourcePath)
        {
            Debug.Log("FileLoader:" + "GetJsonBlob<T>() " + "LoadSet: " + loadSet.ToString()
                + "; Path: " + resourcePath);
            GetStorageService(loadSet).GetJsonBlob<T>(callback, resourcePath);
        }

        public static void GetJsonArrayBlob<T>(LoadSet loadSet, System.Action<RestClient.IRestResponse<T[]>> callback, string resourcePath)
        {
            Debug.Log("FileLoader:" + "GetJsonArrayBlob<T>() " + "LoadSet: " + loadSet.ToString()
                + "; Path: " + resourcePath);
            GetStorageService(loadSet).GetJsonArrayBlob<T>(callback, resourcePath);
        }

        public static void GetXmlBlob<T>(LoadSet loadSet, System.Action<RestClient.IRestResponse<T>> callback, string resourcePath)
        {
            Debug.Log("FileLoader:" + "GetXmlBlob<T>() " + "LoadSet: " + loadSet.ToString()
                + "; Path: " + resourcePath);
            GetStorageService(loadSet).GetXmlBlob<T>(callback, resourcePath);
        }

        /// <summary>
        /// The image and audio loads differ only in the result type the callback receives.
        /// </summary>
        public static void GetImageBlob(LoadSet loadSet, System.Action<RestClient.IRestResponse<Texture>> callback, string resourcePath)
        {
            Debug.Log("FileLoader:" + "GetImageBlob() " + "LoadSet: " + loadSet.ToString()
                + "; Path: " + resourcePath);
            GetStorageService(loadSet).GetImageBlob(callback, resourcePath);
        }

        public static void GetAudioBlob(LoadSet loadSet, System.Action<RestClient.IRestResponse<AudioClip>> callback, string resourcePath)
        {
            Debug.Log("FileLoader:" + "GetAudioBlob() " + "LoadSet: " + loadSet.ToString()
                + "; Path: " + resourcePath);
            GetStorageService(loadSet).GetAudioBlob(callback, resourcePath);
        }

        /// <summary>
        /// The GetAssetBundle overloads differ only in what they pass on besides the path: nothing,
        /// a CRC, a version number with a CRC, a Hash128 with a CRC, or a CachedAssetBundle with a
        /// CRC.
        /// </summary>
        public static void GetAssetBundle(LoadSet loadSet, System.Action<RestClient.IRestResponse<AssetBundle>> callback, string resourcePath)
        {
            Debug.Log("FileLoader:" + "GetAssetBundle() " + "LoadSet: " + loadSet.ToString()
                + "; Path: " + resourcePath);
            GetStorageService(loadSet).GetAssetBundle(callback, resourcePath);
        }

        public static void GetAssetBundle(LoadSet loadSet, System.Action<RestClient.IRestResponse<AssetBundle>> callback, string resourcePath, uint crc)
        {
            Debug.Log("FileLoader:" + "GetAssetBundle() " + "LoadSet: " + loadSet.ToString()
                + "; Path: " + resourcePath + "; CRC: " + crc);
            GetStorageService(loadSet).GetAssetBundle(callback, resourcePath, crc);
        }

        public static void GetAssetBundle(LoadSet loadSet, System.Action<RestClient.IRestResponse<AssetBundle>> callback
            , string resourcePath, uint version, uint crc)
        {
            Debug.Log("FileLoader:" + "GetAssetBundle() " + "LoadSet: " + loadSet.ToString()
                + "; Path: " + resourcePath + "; Version: " + version + "; CRC: " + crc);
            GetStorageService(loadSet).GetAssetBundle(callback, resourcePath, version, crc);
        }

        /// <summary>
        /// crc defaults to 0 here, so callers may pass only the hash.
        /// </summary>
        public static void GetAssetBundle(LoadSet loadSet, System.Action<RestClient.IRestResponse<AssetBundle>> callback
            , string resourcePath, Hash128 hash, uint crc = 0)
        {
            Debug.Log("FileLoader:" + "GetAssetBundle() " + "LoadSet: " + loadSet.ToString()
                + "; Path: " + resourcePath + "; Hash: " + hash + "; CRC: " + crc);
            GetStorageService(loadSet).GetAssetBundle(callback, resourcePath, hash, crc);
        }

        /// <summary>
        /// Builds the request without sending it through a callback, which lets AudioLoader read
        /// its URL and give it to DownloadingProgress. It logs under the GetAssetBundle name.
        /// </summary>
        public static RestClient.RestRequest GetAssetBundleRequest(LoadSet loadSet
            , string resourcePath, Hash128 hash, uint crc)
        {
            Debug.Log("FileLoader:" + "GetAssetBundle() " + "LoadSet: " + loadSet.ToString()
                + "; Path: " + resourcePath + "; Hash: " + hash + "; CRC: " + crc);
            return GetStorageService(loadSet)
                .GetAssetBundleRequest(resourcePath, hash, crc);
        }

        public static void GetAssetBundle(LoadSet loadSet, System.Action<RestClient.IRestResponse<AssetBundle>> callback
            , string resourcePath, CachedAssetBundle cachedAssetBundle, uint crc)
        {
            Debug.Log("FileLoader:" + "GetAssetBundle() " + "LoadSet: " + loadSet.ToString()
                + "; Path: " + resourcePath + "; CachedAssetBundle: " + cachedAssetBundle + "; CRC: " + crc);
            GetStorageService(loadSet).GetAssetBundle(callback, resourcePath, cachedAssetBundle, crc);
        }

        /// <summary>
        /// resourcePath defaults to an empty string; the raw bytes come back through the callback.
        /// </summary>
        public static void GetBlob(LoadSet loadSet, System.Action<RestClient.IRestResponse<byte[]>> callback, string resourcePath = "")
        {
            Debug.Log("FileLoader:" + "GetBlob() " + "LoadSet: " + loadSet.ToString()
                + "; Path: " + resourcePath);
            GetStorageService(loadSet).GetBlob(callback, resourcePath);
        }
    }
}
