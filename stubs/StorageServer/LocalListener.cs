// Stand-in helper shared by the storage and Jira server stand-ins (linked into both projects): an HttpListener on 127.0.0.1 and its accept loop.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

internal static class LocalListener
{
    /// <summary>Listens on 127.0.0.1 at the port, or with 0 at a free one (another is tried when it is taken before the listener starts).</summary>
    internal static HttpListener Start(int port, out string baseUrl)
    {
        for (var attempt = 0; ; attempt++)
        {
            var listener = new HttpListener();
            baseUrl = "http://127.0.0.1:" + (port != 0 ? port : FreePort()) + "/";
            listener.Prefixes.Add(baseUrl);
            try
            {
                listener.Start();
                return listener;
            }
            catch (HttpListenerException) when (port == 0 && attempt < 10) { listener.Close(); }
        }
    }

    /// <summary>Hands each request to the handler on its own task until the listener is closed.</summary>
    internal static async Task Serve(HttpListener listener, Action<HttpListenerContext> handle)
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync().ConfigureAwait(false); }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
            _ = Task.Run(() => handle(context));
        }
    }

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
