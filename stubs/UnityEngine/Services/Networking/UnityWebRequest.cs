// Stand-in for UnityEngine.Networking.UnityWebRequest: a real request (see WebTransfer) whose results and completed event reach the game on a later frame of the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unlike Unity's operation, this one has no webRequest property leading back to its request;
    /// Finish only sets its isDone.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";

        private static readonly List<UnityWebRequest> pending = new List<UnityWebRequest>();
        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly WebProgress transfer = new WebProgress();
        private CancellationTokenSource abort;
        private Task<WebResponse> task;
        private WebResponse response;
        private UnityWebRequestAsyncOperation operation;
        private int sentFrame;

        static UnityWebRequest()
        {
            EngineHost.FrameStarting += Poll;
            EngineHost.Resetting += () => { foreach (var r in pending.ToArray()) r.Abort(); pending.Clear(); };
        }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            foreach (var h in formData.headers) request.SetRequestHeader(h.Key, h.Value);
            request.uploadHandler.contentType = formData.headers["Content-Type"];
            return request;
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get { return response != null; } }
        public Result result { get { return response?.result ?? Result.InProgress; } }
        /// <summary>A system error (no connection, timeout, abort, a body that cannot be decoded), as opposed to an HTTP error status.</summary>
        public bool isNetworkError { get { return result == Result.ConnectionError || result == Result.DataProcessingError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }
        public string error { get { return response?.error; } }
        public long responseCode { get { return response?.code ?? 0; } }
        public ulong downloadedBytes { get { return (ulong)Interlocked.Read(ref transfer.received); } }

        public float downloadProgress
        {
            get
            {
                if (isDone) return 1f;
                if (task == null) return -1f;
                var expected = transfer.expected;
                return expected > 0 ? Mathf.Clamp01((float)Interlocked.Read(ref transfer.received) / expected) : 0f;
            }
        }

        /// <summary>
        /// Unity throws an ArgumentException for a header it reserves, such as Host, but this stub
        /// stores any name and value; only a null name throws, from the dictionary.
        /// </summary>
        public void SetRequestHeader(string name, string value)
        {
            if (task != null) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            requestHeaders[name] = value;
        }

        [Obsolete("Use SendWebRequest")]
        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (task != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            abort = new CancellationTokenSource();
            var cached = downloadHandler?.FromCache();
            task = cached != null ? Task.FromResult(new WebResponse { code = 200, body = cached })
                : WebTransfer.Start(method, url ?? "", new Dictionary<string, string>(requestHeaders), uploadHandler?.data, uploadHandler?.contentType, timeout, abort.Token, transfer);
            operation = new UnityWebRequestAsyncOperation();
            sentFrame = Time.frameCount;
            pending.Add(this);
            return operation;
        }

        public void Abort()
        {
            if (task != null && !isDone) abort.Cancel();
        }

        /// <summary>
        /// Both handlers are always disposed here. Unity skips a handler when
        /// disposeDownloadHandlerOnDispose or disposeUploadHandlerOnDispose is false, and this stub
        /// has neither flag.
        /// </summary>
        public void Dispose()
        {
            Abort();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }

        /// <summary>Each frame, before Start and Update, the requests sent in earlier frames complete: the frame waits for their transfers (local, so
        /// quick; at most 10 s, a slower one completes on a later frame), which keeps runs repeatable.</summary>
        private static void Poll()
        {
            var due = pending.Where(r => r.sentFrame < Time.frameCount).ToArray();
            Task.WaitAll(due.Select(r => (Task)r.task).ToArray(), TimeSpan.FromSeconds(10));
            foreach (var request in due.Where(r => r.task.IsCompleted))
            {
                pending.Remove(request);
                try { request.Finish(request.task.Result); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void Finish(WebResponse done)
        {
            if (downloadHandler != null)
            {
                string problem;
                try { problem = downloadHandler.Receive(this, done.body, done.result == Result.Success); }
                catch (Exception e) { problem = e.Message; }
                if (problem != null)
                {
                    done.result = Result.DataProcessingError;
                    done.error = problem;
                }
            }
            response = done;
            operation.isDone = true;
        }
    }

    public abstract class UploadHandler : IDisposable
    {
        internal byte[] payload;
        public byte[] data { get { return payload; } }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            payload = data;
            contentType = "application/octet-stream";
        }
    }
}
