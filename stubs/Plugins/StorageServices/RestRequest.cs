// Stand-in for the REST client library's request: a UnityWebRequest (real HTTP through the engine stand-in), sent by Send and, once done, read into a RestResponse of text, JSON, XML, texture, audio clip, bytes or asset bundle.
using System;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using Azure.StorageServices;
using UnityEngine;
using UnityEngine.Networking;

namespace RESTClient
{
    public sealed class RestRequest : IDisposable
    {
        public RestRequest(UnityWebRequest request) { Request = request; }

        public UnityWebRequest Request { get; private set; }

        public void AddHeader(string name, string value) { Request.SetRequestHeader(name, value); }

        /// <summary>Sends the request; its completed event fires on the frame the reply is in.</summary>
        public UnityWebRequestAsyncOperation Send() { return Request.SendWebRequest(); }

        public void GetText(Action<RestResponse> callback)
        {
            var error = Error();
            callback(error == null ? new RestResponse(Status, Request.url, Text, Size) : new RestResponse(error, Status, Request.url, Text, Size));
        }

        public void GetJson<T>(Action<IRestResponse<T>> callback) { Read(callback, true, () => JsonUtility.FromJson<T>(Text)); }

        /// <summary>A JSON array, read through a wrapper object since JsonUtility reads objects only.</summary>
        public void GetJsonArray<T>(Action<IRestResponse<T[]>> callback)
        {
            Read(callback, true, () => JsonUtility.FromJson<JsonArray<T>>("{\"items\":" + Text + "}").items);
        }

        public void GetXml<T>(Action<IRestResponse<T>> callback)
        {
            Read(callback, true, () => (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(Text)));
        }

        public void GetTexture(Action<IRestResponse<Texture>> callback) { Read<Texture>(callback, false, () => DownloadHandlerTexture.GetContent(Request)); }
        public void GetAudioClip(Action<IRestResponse<AudioClip>> callback) { Read(callback, false, () => DownloadHandlerAudioClip.GetContent(Request)); }
        public void GetBytes(Action<IRestResponse<byte[]>> callback) { Read(callback, false, () => Request.downloadHandler.data); }
        public void GetAssetBundle(Action<IRestResponse<AssetBundle>> callback) { Read(callback, false, () => DownloadHandlerAssetBundle.GetContent(Request)); }

        public void Dispose() { Request.Dispose(); }

        private HttpStatusCode Status { get { return (HttpStatusCode)Request.responseCode; } }
        private int Size { get { return (int)Request.downloadedBytes; } }
        private string Text { get { return Request.downloadHandler == null ? null : Request.downloadHandler.text; } }

        /// <summary>The typed result; a failed request, or a body that cannot be read as T, gives an error response carrying the body text.</summary>
        private void Read<T>(Action<IRestResponse<T>> callback, bool textual, Func<T> read)
        {
            var error = Error();
            T data = default(T);
            if (error == null)
                try { data = read(); }
                catch (Exception e) { error = e.Message; }
            if (error != null) callback(new RestResponse<T>(error, Status, Request.url, Text, Size));
            else callback(new RestResponse<T>(Status, Request.url, textual ? Text : null, data, Size));
        }

        /// <summary>Null on success; else the transfer's error, followed by the storage error's code and message when the body is one.</summary>
        private string Error()
        {
            if (!Request.isNetworkError && !Request.isHttpError) return null;
            var error = Request.error;
            var body = Text;
            if (string.IsNullOrEmpty(body) || !body.TrimStart().StartsWith("<")) return error;
            try
            {
                var result = (ErrorResult)new XmlSerializer(typeof(ErrorResult)).Deserialize(new StringReader(body));
                return error + " " + result.Code + ": " + result.Message;
            }
            catch (InvalidOperationException) { return error; }
        }

        [Serializable]
        private class JsonArray<T> { public T[] items; }
    }
}
