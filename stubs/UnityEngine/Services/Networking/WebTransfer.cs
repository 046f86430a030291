// Stand-in only: the transfer behind UnityWebRequest and WWW: http(s) to this machine with HttpClient, file paths and file:// URLs read from disk; any other host is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class WebResponse
    {
        public long code;
        public byte[] body = new byte[0];
        public string error;
        public UnityWebRequest.Result result = UnityWebRequest.Result.Success;

        public static WebResponse Failed(string error) { return new WebResponse { error = error, result = UnityWebRequest.Result.ConnectionError }; }
    }

    /// <summary>Bytes received and expected so far (-1: not known), written by the transfer's thread.</summary>
    internal sealed class WebProgress { public long received, expected = -1; }

    internal static class WebTransfer
    {
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };

        internal static Task<WebResponse> Start(string method, string url, Dictionary<string, string> headers, byte[] body, string contentType,
            int timeoutSeconds, CancellationToken abort, WebProgress progress)
        {
            return Task.Run(async () =>
            {
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(abort))
                {
                    if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                    try
                    {
                        var path = LocalPath(url);
                        return path != null ? Read(path, method, progress) : await Http(method, url, headers, body, contentType, cts.Token, progress).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        return WebResponse.Failed(abort.IsCancellationRequested ? "Request aborted" : "Request timeout");
                    }
                    catch (Exception)
                    {
                        return WebResponse.Failed("Cannot connect to destination host");
                    }
                }
            });
        }

        /// <summary>The file a URL names: a file:// URL or a path; null for a network URL.</summary>
        internal static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return new Uri(url).LocalPath;
            return Path.IsPathRooted(url) && !url.Contains("://") ? url : null;
        }

        private static WebResponse Read(string path, string method, WebProgress progress)
        {
            if (!File.Exists(path)) return WebResponse.Failed("Cannot connect to destination host");
            var bytes = method == UnityWebRequest.kHttpVerbHEAD ? new byte[0] : File.ReadAllBytes(path);
            progress.expected = progress.received = bytes.Length;
            return new WebResponse { code = 200, body = bytes };
        }

        private static async Task<WebResponse> Http(string method, string url, Dictionary<string, string> headers, byte[] body, string contentType,
            CancellationToken token, WebProgress progress)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
                return WebResponse.Failed("Cannot resolve destination host");
            for (var redirects = 0; ; redirects++)
            {
                // Each hop, including each redirect target, must be on this machine, or the
                // request fails with "Cannot resolve destination host"; UnityWebRequest itself
                // connects to any host.
                if (!uri.IsLoopback) return WebResponse.Failed("Cannot resolve destination host");
                using (var message = new HttpRequestMessage(new HttpMethod(method), uri))
                {
                    if (body != null)
                    {
                        message.Content = new ByteArrayContent(body);
                        if (!string.IsNullOrEmpty(contentType)) message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    foreach (var h in headers)
                    {
                        if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) message.Content?.Headers.Remove(h.Key);
                        // A header whose name starts with "Content-" replaces the matching body
                        // header set from contentType.
                        if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value)) message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using (var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                    {
                        var code = (int)response.StatusCode;
                        if (code >= 300 && code < 400 && response.Headers.Location != null && redirects < 32)
                        {
                            uri = new Uri(uri, response.Headers.Location);
                            continue;
                        }
                        var result = new WebResponse { code = code };
                        progress.expected = response.Content.Headers.ContentLength ?? -1;
                        using (var stream = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
                        using (var buffer = new MemoryStream())
                        {
                            var chunk = new byte[16384];
                            int n;
                            while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, token).ConfigureAwait(false)) > 0)
                            {
                                buffer.Write(chunk, 0, n);
                                Interlocked.Add(ref progress.received, n);
                            }
                            result.body = buffer.ToArray();
                        }
                        if (code >= 400)
                        {
                            result.result = UnityWebRequest.Result.ProtocolError;
                            result.error = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                        }
                        return result;
                    }
                }
            }
        }
    }
}
