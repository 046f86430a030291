// Stand-in for the Azure and OVH blob storage servers: serves a folder (one sub-folder per container, its files as blobs) over HTTP on 127.0.0.1:
// GET of blobs at /<container>/<blob>, 404 with the storage error XML for anything else. A sub-folder named <blob>.bundle is served as the
// asset bundle <blob>: a zip of its files (the engine stand-in's bundle format), built at start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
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
        loop = LocalListener.Serve(listener, Handle);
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
        var listener = LocalListener.Start(port, out var baseUrl);
        return new StorageServer(root, bundles, listener, baseUrl);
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

    private void Handle(HttpListenerContext context)
    {
        try
        {
            if (TryRead(Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Trim('/'), out var data)) Send(context, 200, data);
            else Error(context, 404, "BlobNotFound", "The specified blob does not exist.");
        }
        catch (Exception e)
        {
            try { Error(context, 500, "InternalError", e.Message); }
            catch (Exception) { }
        }
    }

    /// <summary>A blob's bytes: a built bundle, or a file of the folder that is no bundle's source.</summary>
    private bool TryRead(string path, out byte[] data)
    {
        if (bundles.TryGetValue(path, out data)) return true;
        var file = Local(path);
        if (file == null || !File.Exists(file) || InBundle(path)) return false;
        data = File.ReadAllBytes(file);
        return true;
    }

    private static void Error(HttpListenerContext context, int status, string code, string message)
    {
        var xml = new XElement("Error", new XElement("Code", code), new XElement("Message", message));
        Send(context, status, Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + xml.ToString(SaveOptions.DisableFormatting)));
    }

    private static void Send(HttpListenerContext context, int status, byte[] body)
    {
        var response = context.Response;
        response.StatusCode = status;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }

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
