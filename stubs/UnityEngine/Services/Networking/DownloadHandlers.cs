// Stand-in for the download handlers of UnityEngine.Networking: the body kept as bytes and text, or made into an AssetBundle (kept in Caching when a version is given), a Texture2D or an AudioClip placeholder.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        private byte[] received;

        public byte[] data { get { return received; } }
        public string text { get { return received == null ? "" : Encoding.UTF8.GetString(received).TrimStart('\uFEFF'); } }

        /// <summary>The body, when the request ends (on the main thread); returns an error text when the body cannot be used.</summary>
        internal virtual string Receive(UnityWebRequest request, byte[] body, bool ok)
        {
            received = body;
            return null;
        }

        /// <summary>Bytes kept from an earlier download that make the transfer needless; null to download.</summary>
        internal virtual byte[] FromCache() { return null; }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private readonly string url;
        private readonly uint crc;
        private readonly bool cached;
        private readonly CachedAssetBundle version;
        private bool fromCache;

        public DownloadHandlerAssetBundle(string url, uint crc) { this.url = url; this.crc = crc; }
        public DownloadHandlerAssetBundle(string url, uint version, uint crc) : this(url, new Hash128(0, 0, 0, version), crc) { }
        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc) : this(url, new CachedAssetBundle(url, hash), crc) { }

        public DownloadHandlerAssetBundle(string url, CachedAssetBundle cachedBundle, uint crc) : this(url, crc)
        {
            version = cachedBundle;
            cached = true;
        }

        public AssetBundle assetBundle { get; private set; }

        public static AssetBundle GetContent(UnityWebRequest www) { return ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle; }

        internal override byte[] FromCache()
        {
            var bytes = cached ? Caching.Read(version.name, version.hash) : null;
            fromCache = bytes != null;
            return bytes;
        }

        internal override string Receive(UnityWebRequest request, byte[] body, bool ok)
        {
            // The raw bundle bytes are kept, so data and text return them here. Unity does not
            // allow raw data access on an asset bundle handler.
            base.Receive(request, body, ok);
            if (!ok) return null;
            assetBundle = AssetBundle.FromBytes(body, crc, Caching.Key(url));
            if (assetBundle == null) return "Failed to decompress data for the AssetBundle '" + url + "'.";
            if (cached && !fromCache) Caching.Store(version.name, version.hash, body);
            return null;
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>
        /// The readable flag is ignored here, unlike Unity, where passing false leaves the
        /// texture's pixels unreadable from scripts.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture { get; private set; }

        public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }

        internal override string Receive(UnityWebRequest request, byte[] body, bool ok)
        {
            base.Receive(request, body, ok);
            if (ok) texture = AssetFiles.Texture(AssetFiles.BaseName(Caching.Key(request.url)), body);
            return null;
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        /// <summary>
        /// The url and audio type are ignored. The clip is built from the request's url and body,
        /// whereas Unity decodes the body by the audio type given.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType) { }

        public AudioClip audioClip { get; private set; }

        public static AudioClip GetContent(UnityWebRequest www) { return ((DownloadHandlerAudioClip)www.downloadHandler).audioClip; }

        internal override string Receive(UnityWebRequest request, byte[] body, bool ok)
        {
            base.Receive(request, body, ok);
            if (ok) audioClip = AssetFiles.Audio(AssetFiles.BaseName(Caching.Key(request.url)), body);
            return null;
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, uint crc) { return Get(uri, new DownloadHandlerAssetBundle(uri, crc)); }
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) { return Get(uri, new DownloadHandlerAssetBundle(uri, version, crc)); }
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) { return Get(uri, new DownloadHandlerAssetBundle(uri, hash, crc)); }
        public static UnityWebRequest GetAssetBundle(string uri, CachedAssetBundle cachedAssetBundle, uint crc) { return Get(uri, new DownloadHandlerAssetBundle(uri, cachedAssetBundle, crc)); }

        private static UnityWebRequest Get(string uri, DownloadHandler handler) { return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, handler, null); }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return GetTexture(uri, false); }
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) { return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null); }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
        }
    }
}

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, AIFF = 2, MPEG = 13, OGGVORBIS = 14, WAV = 20 }
}
