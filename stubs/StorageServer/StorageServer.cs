// Stand-in for the Azure and OVH blob storage servers: serves a folder (one sub-folder per container, its files as blobs) over HTTP on 127.0.0.1:
// GET and HEAD of blobs; Azure's listings (/?comp=list for containers, /<container>?restype=container&comp=list for blobs); the plain listing of the
// OVH (Swift) API (/ and /<container> without a query: one name a line); 404 with the storage error XML. A sub-folder named <blob>.bundle is served
// as the asset bundle <blob>: a zip of its files (the engine stand-in's bundle format), built at start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

public sealed class StorageServer : IDisposable
{
    private const string bundleSuffix = ".bundle";
    private static readonly DateTime bundleTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    private readonly string root;
    private readonly HttpListener listener;
    private readonly Dictionary<string, byte[]> bundles;
    private readonly Task loop;

    private StorageServer(string root, Dictionary<string, byte[]> bundles, HttpListener listener, string baseUrl)
    {
        this.root = root;
        this.bundles = bundles;
        this.listener = listener;
        BaseUrl = baseUrl;
        loop = Task.Run(Serve);
    }

    /// <summary>The address blobs are read at: http://127.0.0.1:&lt;port&gt;/, then &lt;container&gt;/&lt;blob&gt;.</summary>
    public string BaseUrl { get; private set; }

    /// <summary>The data shipped with the server (StorageData, copied next to the binary).</summary>
    public static string DataFolder { get { return Path.Combine(AppContext.BaseDirectory, "StorageData"); } }

    /// <summary>Serves the folder on 127.0.0.1 at the port given, or at a free one with 0.</summary>
    public static StorageServer Start(string folder, int port = 0)
    {
        var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
        if (!Directory.Exists(root)) throw new DirectoryNotFoundException("No storage folder at " + root);
        var bundles = BuildBundles(root);
        for (var attempt = 0; ; attempt++)
        {
            var chosen = port != 0 ? port : FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + chosen + "/");
            try { listener.Start(); }
            catch (HttpListenerException) when (port == 0 && attempt < 10)
            {
                listener.Close();
                continue;
            }
            return new StorageServer(root, bundles, listener, "http://127.0.0.1:" + chosen + "/");
        }
    }

    /// <summary>Console: StorageServer [folder] [port]; serves the shipped data at a free port by default, until Ctrl+C or SIGTERM.</summary>
    public static int Main(string[] args)
    {
        var folder = args.Length > 0 ? args[0] : DataFolder;
        var port = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 0;
        using (var server = Start(folder, port))
        using (var stop = new ManualResetEventSlim())
        using (PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); }))
        using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
        {
            Console.WriteLine("Serving " + Path.GetFullPath(folder) + " at " + server.BaseUrl + " (Ctrl+C stops)");
            stop.Wait();
        }
        Console.WriteLine("Stopped");
        return 0;
    }

    public void Dispose()
    {
        if (!listener.IsListening) return;
        listener.Close();
        loop.Wait(TimeSpan.FromSeconds(5));
    }

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync().ConfigureAwait(false); }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
            _ = Task.Run(() => Handle(context));
        }
    }

    private void Handle(HttpListenerContext context)
    {
        try
        {
            var request = context.Request;
            if (request.HttpMethod != "GET" && request.HttpMethod != "HEAD")
            {
                Error(context, 405, "UnsupportedHttpVerb", "The resource doesn't support the specified HTTP verb.");
                return;
            }
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/');
            var slash = path.IndexOf('/');
            var container = slash < 0 ? path : path.Substring(0, slash);
            var blob = slash < 0 ? "" : path.Substring(slash + 1);
            var query = request.QueryString;
            if (container.Length == 0)
            {
                if (query["comp"] == "list") Send(context, 200, "application/xml", ContainerList());
                else Send(context, 200, "text/plain; charset=utf-8", Lines(Containers().Select(Path.GetFileName)));
                return;
            }
            var dir = Local(container);
            if (dir == null || !Directory.Exists(dir))
            {
                Error(context, 404, "ContainerNotFound", "The specified container does not exist.");
                return;
            }
            if (blob.Length == 0)
            {
                if (query["restype"] == "container" && query["comp"] == "list") Send(context, 200, "application/xml", BlobList(container));
                else Send(context, 200, "text/plain; charset=utf-8", Lines(Blobs(container).Select(b => b.Key)));
                return;
            }
            if (!TryRead(path, out var data, out var modified))
            {
                Error(context, 404, "BlobNotFound", "The specified blob does not exist.");
                return;
            }
            var headers = context.Response.Headers;
            headers["ETag"] = "\"" + ETag(data, modified) + "\"";
            headers["Last-Modified"] = modified.ToString("R", CultureInfo.InvariantCulture);
            headers["x-ms-blob-type"] = "BlockBlob";
            Send(context, 200, ContentType(blob), data);
        }
        catch (Exception e)
        {
            try { Error(context, 500, "InternalError", e.Message); }
            catch (Exception) { }
        }
    }

    /// <summary>A blob's bytes: a built bundle, or a file of the folder that is no bundle's source.</summary>
    private bool TryRead(string path, out byte[] data, out DateTime modified)
    {
        modified = bundleTime;
        if (bundles.TryGetValue(path, out data)) return true;
        var file = Local(path);
        if (file == null || !File.Exists(file) || InBundle(path)) return false;
        data = File.ReadAllBytes(file);
        modified = File.GetLastWriteTimeUtc(file);
        return true;
    }

    /// <summary>The container's blobs by name: its files (bundle sources left out) and its built bundles.</summary>
    private IEnumerable<KeyValuePair<string, byte[]>> Blobs(string container)
    {
        var dir = Local(container);
        var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
            .Select(f => Path.GetRelativePath(dir, f).Replace('\\', '/'))
            .Where(name => !InBundle(name))
            .Select(name => new KeyValuePair<string, byte[]>(name, null));
        var built = bundles.Where(b => b.Key.StartsWith(container + "/"))
            .Select(b => new KeyValuePair<string, byte[]>(b.Key.Substring(container.Length + 1), b.Value));
        return files.Concat(built).OrderBy(b => b.Key, StringComparer.Ordinal);
    }

    private IEnumerable<string> Containers() { return Directory.GetDirectories(root).OrderBy(d => d, StringComparer.Ordinal); }

    private byte[] ContainerList()
    {
        var list = new XElement("Containers", Containers().Select(d => new XElement("Container",
            new XElement("Name", Path.GetFileName(d)),
            new XElement("Properties",
                new XElement("Last-Modified", Directory.GetLastWriteTimeUtc(d).ToString("R", CultureInfo.InvariantCulture)),
                new XElement("Etag", ETag(null, Directory.GetLastWriteTimeUtc(d))),
                new XElement("LeaseStatus", "unlocked"),
                new XElement("LeaseState", "available")))));
        return Xml(new XElement("EnumerationResults", new XAttribute("ServiceEndpoint", BaseUrl), list, new XElement("NextMarker")));
    }

    private byte[] BlobList(string container)
    {
        var list = new XElement("Blobs", Blobs(container).Select(b =>
        {
            TryRead(container + "/" + b.Key, out var data, out var modified);
            return new XElement("Blob",
                new XElement("Name", b.Key),
                new XElement("Properties",
                    new XElement("Last-Modified", modified.ToString("R", CultureInfo.InvariantCulture)),
                    new XElement("Etag", ETag(data, modified)),
                    new XElement("Content-Length", data.Length),
                    new XElement("Content-Type", ContentType(b.Key)),
                    new XElement("BlobType", "BlockBlob")));
        }));
        return Xml(new XElement("EnumerationResults", new XAttribute("ServiceEndpoint", BaseUrl), new XAttribute("ContainerName", container),
            list, new XElement("NextMarker")));
    }

    private static void Error(HttpListenerContext context, int status, string code, string message)
    {
        context.Response.Headers["x-ms-error-code"] = code;
        Send(context, status, "application/xml", Xml(new XElement("Error", new XElement("Code", code), new XElement("Message", message))));
    }

    private static void Send(HttpListenerContext context, int status, string contentType, byte[] body)
    {
        var response = context.Response;
        response.StatusCode = status;
        response.ContentType = contentType;
        response.ContentLength64 = body.Length;
        if (context.Request.HttpMethod != "HEAD") response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }

    private static byte[] Xml(XElement element)
    {
        return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + element.ToString(SaveOptions.DisableFormatting));
    }

    private static byte[] Lines(IEnumerable<string> names) { return Encoding.UTF8.GetBytes(string.Concat(names.Select(n => n + "\n"))); }

    /// <summary>The full path of a relative one inside the folder; null when it leads out of it.</summary>
    private string Local(string relative)
    {
        var full = Path.GetFullPath(Path.Combine(root, relative));
        return full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? full : null;
    }

    private static bool InBundle(string relative)
    {
        var parts = relative.Split('/');
        return parts.Take(parts.Length - 1).Any(p => p.EndsWith(bundleSuffix, StringComparison.OrdinalIgnoreCase));
    }

    private static string ETag(byte[] data, DateTime modified)
    {
        if (data == null) return "0x" + modified.Ticks.ToString("X", CultureInfo.InvariantCulture);
        return "0x" + Convert.ToHexString(SHA256.HashData(data), 0, 8);
    }

    private static string ContentType(string name)
    {
        switch (Path.GetExtension(name).ToLowerInvariant())
        {
            case ".json": return "application/json";
            case ".xml": return "application/xml";
            case ".txt": return "text/plain";
            case ".png": return "image/png";
            case ".jpg": case ".jpeg": return "image/jpeg";
            case ".wav": return "audio/wav";
            case ".ogg": return "audio/ogg";
            case ".mp3": return "audio/mpeg";
            default: return "application/octet-stream";
        }
    }

    /// <summary>Each folder &lt;path&gt;.bundle zipped (entries: its files by relative path, fixed times) and kept as the blob &lt;path&gt;.</summary>
    private static Dictionary<string, byte[]> BuildBundles(string root)
    {
        var built = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        foreach (var dir in Directory.GetDirectories(root, "*" + bundleSuffix, SearchOption.AllDirectories))
        {
            var name = Path.GetRelativePath(root, dir).Replace('\\', '/');
            if (InBundle(name) || !name.Contains('/')) continue;
            using (var bytes = new MemoryStream())
            {
                using (var zip = new ZipArchive(bytes, ZipArchiveMode.Create, true))
                    foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        var entry = zip.CreateEntry(Path.GetRelativePath(dir, file).Replace('\\', '/'));
                        entry.LastWriteTime = bundleTime;
                        using (var s = entry.Open()) s.Write(File.ReadAllBytes(file));
                    }
                built[name.Substring(0, name.Length - bundleSuffix.Length)] = bytes.ToArray();
            }
        }
        return built;
    }
}
