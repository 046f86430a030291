// Stand-in for a Jira server: a small replacement of Jira's REST API v2 on 127.0.0.1 that answers project look-ups and takes created issues and their attachments, kept in memory and, given a folder, on disk.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jira
{
    /// <summary>An issue the server created: Jira's id and key, and its fields as sent, with "reporter", "created" and "attachment" added.</summary>
    public sealed class JiraIssue
    {
        public string Id { get; internal set; }
        public string Key { get; internal set; }
        public JObject Fields { get; internal set; }
    }

    /// <summary>A file attached to an issue.</summary>
    public sealed class JiraAttachment
    {
        public string Id { get; internal set; }
        public string IssueKey { get; internal set; }
        public string FileName { get; internal set; }
        public string MimeType { get; internal set; }
        public byte[] Content { get; internal set; }
    }

    /// <summary>
    /// Routes, under RestUrl (BaseUrl + "rest/api/2/"), each needing Basic credentials (any user name; it becomes the reporter):
    /// GET project/{key} (the project with "issueTypes" and "versions"); POST issue ({"fields": {...}} → 201 {id, key, self});
    /// POST issue/{key or id}/attachments (multipart/form-data, parts named "file", header X-Atlassian-Token: no-check → 200 [attachment...]).
    /// The folder, if given, holds projects/{KEY}.json (Jira's project shape; read at start) and issues/{KEY}/issue.json with the
    /// attachments beside it as {id}-{filename} (written as they come, read back at start).
    /// </summary>
    public sealed class JiraServer : IDisposable
    {
        private readonly object gate = new object();
        private readonly string folder;
        private readonly HttpListener listener;
        private readonly Task serving;
        private readonly Dictionary<string, JObject> projects = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        private readonly List<JiraIssue> issues = new List<JiraIssue>();
        private readonly List<JiraAttachment> attachments = new List<JiraAttachment>();
        private int nextId = 10000;

        private JiraServer(string folder, HttpListener listener, string baseUrl)
        {
            this.folder = folder;
            this.listener = listener;
            BaseUrl = baseUrl;
            if (folder != null) Load();
            serving = Task.Run(Serve);
        }

        /// <summary>Starts serving on 127.0.0.1 at the port (0: a free one), from the folder (null: in memory only).</summary>
        public static JiraServer Start(string folder = null, int port = 0)
        {
            if (folder != null) Directory.CreateDirectory(folder);
            for (var attempt = 0; ; attempt++)
            {
                var chosen = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                var baseUrl = "http://127.0.0.1:" + chosen + "/";
                listener.Prefixes.Add(baseUrl);
                try { listener.Start(); }
                catch (HttpListenerException) when (port == 0 && attempt < 5) { listener.Close(); continue; }
                return new JiraServer(folder, listener, baseUrl);
            }
        }

        /// <summary>http://127.0.0.1:{port}/</summary>
        public string BaseUrl { get; }

        /// <summary>The root of the REST API v2, what EasyJira's jiraBaseRestURL is set to.</summary>
        public string RestUrl { get { return BaseUrl + "rest/api/2/"; } }

        public IReadOnlyList<JiraIssue> Issues { get { lock (gate) return issues.ToArray(); } }

        public IReadOnlyList<JiraAttachment> Attachments { get { lock (gate) return attachments.ToArray(); } }

        /// <summary>Adds a project given in Jira's shape: "key" and "name" needed; "issueTypes" ({id, name, subtask}) default to
        /// Bug, Task and Sub-task; "versions" ({id, name, released}) default to none. The server fills in ids and self links.</summary>
        public void AddProject(string projectJson)
        {
            var project = JObject.Parse(projectJson);
            var key = (string)project["key"];
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty((string)project["name"])) throw new ArgumentException("A project needs a key and a name.");
            lock (gate)
            {
                var id = (string)project["id"] ?? (nextId++).ToString(CultureInfo.InvariantCulture);
                project["id"] = id;
                project["self"] = RestUrl + "project/" + id;
                if (!(project["issueTypes"] is JArray))
                    project["issueTypes"] = JArray.FromObject(new[] { new { id = "10001", name = "Bug", subtask = false }, new { id = "10002", name = "Task", subtask = false },
                        new { id = "10003", name = "Sub-task", subtask = true } });
                foreach (JObject type in project["issueTypes"])
                {
                    type["id"] = (string)type["id"];
                    type["self"] = RestUrl + "issuetype/" + type["id"];
                    if (type["subtask"] == null) type["subtask"] = false;
                }
                if (!(project["versions"] is JArray)) project["versions"] = new JArray();
                foreach (JObject version in project["versions"])
                {
                    version["id"] = (string)version["id"];
                    version["self"] = RestUrl + "version/" + version["id"];
                    version["projectId"] = int.Parse(id, CultureInfo.InvariantCulture);
                    if (version["released"] == null) version["released"] = false;
                    if (version["archived"] == null) version["archived"] = false;
                }
                projects[key] = project;
            }
        }

        public void Dispose()
        {
            if (!listener.IsListening) return;
            listener.Stop();
            listener.Close();
            serving.Wait(TimeSpan.FromSeconds(5));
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
            while (true)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) when (!listener.IsListening) { return; }
                catch (HttpListenerException) { continue; }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            int status;
            JToken reply;
            try { reply = Route(context.Request, out status); }
            catch (Exception e) { status = 500; reply = Errors(e.Message); }
            try
            {
                var bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json;charset=UTF-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception) { context.Response.Abort(); }
        }

        private JToken Route(HttpListenerRequest request, out int status)
        {
            var path = request.Url.AbsolutePath;
            var user = User(request.Headers["Authorization"]);
            if (!path.StartsWith("/rest/api/2/", StringComparison.Ordinal)) { status = 404; return Errors("Not found: " + path); }
            if (user == null) { status = 401; return Errors("You are not authenticated. Authentication required to perform this operation."); }
            var parts = path.Substring("/rest/api/2/".Length).TrimEnd('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (request.HttpMethod == "GET" && parts.Length == 2 && parts[0] == "project") return Project(parts[1], out status);
            if (request.HttpMethod == "POST" && parts.Length == 1 && parts[0] == "issue") return CreateIssue(Body(request), user, out status);
            if (request.HttpMethod == "POST" && parts.Length == 3 && parts[0] == "issue" && parts[2] == "attachments")
            {
                if (!string.Equals(request.Headers["X-Atlassian-Token"], "no-check", StringComparison.OrdinalIgnoreCase)) { status = 403; return Errors("XSRF check failed"); }
                return Attach(parts[1], Body(request), request.ContentType, user, out status);
            }
            status = 404;
            return Errors("Not found: " + request.HttpMethod + " " + path);
        }

        private JToken Project(string key, out int status)
        {
            lock (gate)
            {
                var project = projects.Values.FirstOrDefault(p => string.Equals((string)p["key"], key, StringComparison.OrdinalIgnoreCase) || (string)p["id"] == key);
                status = project == null ? 404 : 200;
                return project == null ? Errors("No project could be found with key '" + key + "'.") : project.DeepClone();
            }
        }

        private JToken CreateIssue(byte[] body, string user, out int status)
        {
            status = 400;
            JObject fields;
            try { fields = Parse(body)["fields"] as JObject; }
            catch (JsonException e) { return Errors(e.Message); }
            if (fields == null) return Errors("The issue needs a \"fields\" object.");
            lock (gate)
            {
                var errors = new JObject();
                var projectRef = fields["project"] as JObject;
                var project = projectRef == null ? null : projects.Values.FirstOrDefault(p =>
                    (projectRef["key"] != null && string.Equals((string)p["key"], (string)projectRef["key"], StringComparison.OrdinalIgnoreCase)) || (projectRef["id"] != null && (string)p["id"] == (string)projectRef["id"]));
                if (project == null) errors["project"] = projectRef == null ? "project is required" : "valid project is required";
                else
                {
                    var typeRef = fields["issuetype"] as JObject;
                    var type = typeRef == null ? null : project["issueTypes"].FirstOrDefault(t => (typeRef["id"] != null && (string)t["id"] == (string)typeRef["id"]) || (typeRef["id"] == null && (string)t["name"] == (string)typeRef["name"]));
                    if (type == null) errors["issuetype"] = "valid issue type is required";
                    foreach (var field in new[] { "versions", "fixVersions" })
                        foreach (var version in (fields[field] as JArray ?? new JArray()))
                            if (!project["versions"].Any(v => (string)v["id"] == (string)version["id"]))
                                errors[field] = "Version id '" + (string)version["id"] + "' is not valid";
                }
                if (string.IsNullOrWhiteSpace((string)fields["summary"])) errors["summary"] = "You must specify a summary of the issue.";
                if (errors.Count > 0) return new JObject { ["errorMessages"] = new JArray(), ["errors"] = errors };

                var projectKey = (string)project["key"];
                var number = issues.Count(i => i.Key.StartsWith(projectKey + "-", StringComparison.Ordinal)) + 1;
                var issue = new JiraIssue { Id = (nextId++).ToString(CultureInfo.InvariantCulture), Key = projectKey + "-" + number, Fields = fields };
                fields["project"] = new JObject { ["id"] = project["id"], ["key"] = projectKey, ["name"] = project["name"] };
                fields["reporter"] = new JObject { ["name"] = user };
                fields["created"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff+0000", CultureInfo.InvariantCulture);
                fields["attachment"] = new JArray();
                issues.Add(issue);
                Save(issue);
                status = 201;
                return new JObject { ["id"] = issue.Id, ["key"] = issue.Key, ["self"] = RestUrl + "issue/" + issue.Id };
            }
        }

        private JToken Attach(string issueRef, byte[] body, string contentType, string user, out int status)
        {
            var files = Multipart(body, contentType);
            if (files == null) { status = 415; return Errors("Expected a multipart/form-data body."); }
            lock (gate)
            {
                var issue = issues.FirstOrDefault(i => i.Key == issueRef || i.Id == issueRef);
                if (issue == null) { status = 404; return Errors("Issue Does Not Exist"); }
                var added = new JArray();
                foreach (var file in files.Where(f => f.Name == "file"))
                {
                    var attachment = new JiraAttachment { Id = (nextId++).ToString(CultureInfo.InvariantCulture), IssueKey = issue.Key, FileName = file.FileName,
                        MimeType = file.MimeType, Content = file.Content };
                    var meta = new JObject
                    {
                        ["self"] = RestUrl + "attachment/" + attachment.Id, ["id"] = attachment.Id, ["filename"] = attachment.FileName, ["author"] = new JObject { ["name"] = user },
                        ["created"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff+0000", CultureInfo.InvariantCulture), ["size"] = file.Content.Length, ["mimeType"] = attachment.MimeType,
                    };
                    attachments.Add(attachment);
                    ((JArray)issue.Fields["attachment"]).Add(meta);
                    added.Add(meta.DeepClone());
                    if (folder != null) File.WriteAllBytes(Path.Combine(IssueFolder(issue.Key), attachment.Id + "-" + attachment.FileName), attachment.Content);
                }
                Save(issue);
                status = 200;
                return added;
            }
        }

        private void Save(JiraIssue issue)
        {
            if (folder == null) return;
            var document = new JObject { ["id"] = issue.Id, ["key"] = issue.Key, ["self"] = RestUrl + "issue/" + issue.Id, ["fields"] = issue.Fields };
            File.WriteAllText(Path.Combine(IssueFolder(issue.Key), "issue.json"), document.ToString(Formatting.Indented));
        }

        private string IssueFolder(string key) { return Directory.CreateDirectory(Path.Combine(folder, "issues", key)).FullName; }

        /// <summary>Reads the folder's projects and the issues (with their attachments) an earlier run received.</summary>
        private void Load()
        {
            var projectFolder = Path.Combine(folder, "projects");
            if (Directory.Exists(projectFolder))
                foreach (var file in Directory.GetFiles(projectFolder, "*.json").OrderBy(f => f, StringComparer.Ordinal)) AddProject(File.ReadAllText(file));
            var issueFolder = Path.Combine(folder, "issues");
            if (!Directory.Exists(issueFolder)) return;
            foreach (var file in Directory.GetFiles(issueFolder, "issue.json", SearchOption.AllDirectories))
            {
                var document = Parse(File.ReadAllBytes(file));
                var issue = new JiraIssue { Id = (string)document["id"], Key = (string)document["key"], Fields = (JObject)document["fields"] };
                issues.Add(issue);
                nextId = Math.Max(nextId, int.Parse(issue.Id, CultureInfo.InvariantCulture) + 1);
                foreach (var meta in issue.Fields["attachment"] as JArray ?? new JArray())
                {
                    var id = (string)meta["id"];
                    attachments.Add(new JiraAttachment { Id = id, IssueKey = issue.Key, FileName = (string)meta["filename"], MimeType = (string)meta["mimeType"],
                        Content = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(file), id + "-" + (string)meta["filename"])) });
                    nextId = Math.Max(nextId, int.Parse(id, CultureInfo.InvariantCulture) + 1);
                }
            }
            issues.Sort((a, b) => int.Parse(a.Id, CultureInfo.InvariantCulture).CompareTo(int.Parse(b.Id, CultureInfo.InvariantCulture)));
        }

        private static JObject Errors(string message) { return new JObject { ["errorMessages"] = new JArray(message), ["errors"] = new JObject() }; }

        private static JObject Parse(byte[] body)
        {
            using (var reader = new JsonTextReader(new StreamReader(new MemoryStream(body), Encoding.UTF8)) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        private static byte[] Body(HttpListenerRequest request)
        {
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        /// <summary>The user name of Basic credentials; null without them.</summary>
        private static string User(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
            try
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
                var colon = pair.IndexOf(':');
                return colon > 0 ? pair.Substring(0, colon) : null;
            }
            catch (FormatException) { return null; }
        }

        private sealed class FormFile
        {
            public string Name, FileName, MimeType;
            public byte[] Content;
        }

        /// <summary>The parts of a multipart/form-data body; null when the content type is not that.</summary>
        private static List<FormFile> Multipart(byte[] body, string contentType)
        {
            var boundary = Regex.Match(contentType ?? "", "^multipart/form-data;.*boundary=(?:\"([^\"]+)\"|([^;\\s]+))", RegexOptions.IgnoreCase);
            if (!boundary.Success) return null;
            var delimiter = Encoding.ASCII.GetBytes("--" + (boundary.Groups[1].Success ? boundary.Groups[1].Value : boundary.Groups[2].Value));
            var headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            var files = new List<FormFile>();
            var at = body.AsSpan().IndexOf(delimiter);
            while (at >= 0)
            {
                var start = at + delimiter.Length;
                if (start + 2 > body.Length || (body[start] == '-' && body[start + 1] == '-')) break;
                start += 2;
                var next = body.AsSpan(start).IndexOf(delimiter);
                var headersLength = body.AsSpan(start).IndexOf(headerEnd);
                if (next < 0 || headersLength < 0 || headersLength > next) break;
                var headers = Encoding.UTF8.GetString(body, start, headersLength);
                var content = body.AsSpan(start + headersLength + 4, next - headersLength - 4 - 2).ToArray();
                var mime = Regex.Match(headers, "^Content-Type:\\s*(.+)$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                files.Add(new FormFile
                {
                    Name = Regex.Match(headers, "\\bname=\"([^\"]*)\"").Groups[1].Value,
                    FileName = Path.GetFileName(Regex.Match(headers, "\\bfilename=\"([^\"]*)\"").Groups[1].Value),
                    MimeType = mime.Success ? mime.Groups[1].Value.Trim() : "application/octet-stream",
                    Content = content,
                });
                at = start + next;
            }
            return files;
        }
    }
}
