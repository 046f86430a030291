// Stand-in for a Jira server: a small replacement of Jira's REST API v2 on 127.0.0.1 that answers project look-ups and takes created issues and their attachments, kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jira
{
    /// <summary>An issue the server created: its key, and its fields as sent, with "reporter" added.</summary>
    public sealed class JiraIssue
    {
        public string Key { get; internal set; }
        public JObject Fields { get; internal set; }
    }

    /// <summary>A file attached to an issue.</summary>
    public sealed class JiraAttachment
    {
        public string IssueKey { get; internal set; }
        public string FileName { get; internal set; }
        public byte[] Content { get; internal set; }
    }

    /// <summary>
    /// Routes, under RestUrl (BaseUrl + "rest/api/2/"); the user name of the Basic credentials becomes the reporter:
    /// GET project/{key} (the project with "issueTypes" and "versions"); POST issue ({"fields": {...}} → 201 {key}, the key
    /// numbered within fields.project.key); POST issue/{key}/attachments (multipart/form-data → 200 [{filename}...]).
    /// The folder, if given, holds the projects it answers as {KEY}.json files (Jira's project shape), read at start.
    /// </summary>
    public sealed class JiraServer : IDisposable
    {
        private readonly object gate = new object();
        private readonly HttpListener listener;
        private readonly Task serving;
        private readonly Dictionary<string, JObject> projects = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        private readonly List<JiraIssue> issues = new List<JiraIssue>();
        private readonly List<JiraAttachment> attachments = new List<JiraAttachment>();

        private JiraServer(HttpListener listener, string baseUrl)
        {
            this.listener = listener;
            BaseUrl = baseUrl;
            serving = LocalListener.Serve(listener, Answer);
        }

        /// <summary>Starts serving on 127.0.0.1 at the port (0: a free one), with the folder's projects (null: none).</summary>
        public static JiraServer Start(string folder = null, int port = 0)
        {
            var listener = LocalListener.Start(port, out var baseUrl);
            var server = new JiraServer(listener, baseUrl);
            if (Directory.Exists(folder))
                foreach (var file in Directory.GetFiles(folder, "*.json")) server.AddProject(File.ReadAllText(file));
            return server;
        }

        /// <summary>http://127.0.0.1:{port}/</summary>
        public string BaseUrl { get; }

        /// <summary>The root of the REST API v2, what EasyJira's jiraBaseRestURL is set to.</summary>
        public string RestUrl { get { return BaseUrl + "rest/api/2/"; } }

        public IReadOnlyList<JiraIssue> Issues { get { lock (gate) return issues.ToArray(); } }

        public IReadOnlyList<JiraAttachment> Attachments { get { lock (gate) return attachments.ToArray(); } }

        /// <summary>Adds a project given in Jira's shape ("key", "name", "versions" of {id, name, released}); "issueTypes"
        /// ({id, name, subtask}) default to Bug, Task and Sub-task.</summary>
        public void AddProject(string projectJson)
        {
            var project = JObject.Parse(projectJson);
            if (project["issueTypes"] == null)
                project["issueTypes"] = JArray.FromObject(new[] { new { id = "10001", name = "Bug", subtask = false }, new { id = "10002", name = "Task", subtask = false },
                    new { id = "10003", name = "Sub-task", subtask = true } });
            lock (gate) projects[(string)project["key"]] = project;
        }

        public void Dispose()
        {
            if (!listener.IsListening) return;
            listener.Stop();
            listener.Close();
            serving.Wait(TimeSpan.FromSeconds(5));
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
            var parts = path.StartsWith("/rest/api/2/", StringComparison.Ordinal)
                ? path.Substring("/rest/api/2/".Length).TrimEnd('/').Split('/').Select(Uri.UnescapeDataString).ToArray() : new string[0];
            if (request.HttpMethod == "GET" && parts.Length == 2 && parts[0] == "project") return Project(parts[1], out status);
            if (request.HttpMethod == "POST" && parts.Length == 1 && parts[0] == "issue") return CreateIssue(Body(request), User(request.Headers["Authorization"]), out status);
            if (request.HttpMethod == "POST" && parts.Length == 3 && parts[0] == "issue" && parts[2] == "attachments") return Attach(parts[1], Body(request), request.ContentType, out status);
            status = 404;
            return Errors("Not found: " + request.HttpMethod + " " + path);
        }

        private JToken Project(string key, out int status)
        {
            lock (gate)
            {
                status = projects.TryGetValue(key, out var project) ? 200 : 404;
                return project == null ? Errors("No project could be found with key '" + key + "'.") : project.DeepClone();
            }
        }

        private JToken CreateIssue(byte[] body, string user, out int status)
        {
            var fields = (JObject)JObject.Parse(Encoding.UTF8.GetString(body))["fields"];
            var projectKey = (string)fields["project"]["key"];
            lock (gate)
            {
                var number = issues.Count(i => i.Key.StartsWith(projectKey + "-", StringComparison.Ordinal)) + 1;
                var issue = new JiraIssue { Key = projectKey + "-" + number, Fields = fields };
                fields["reporter"] = new JObject { ["name"] = user };
                issues.Add(issue);
                status = 201;
                return new JObject { ["key"] = issue.Key };
            }
        }

        private JToken Attach(string issueKey, byte[] body, string contentType, out int status)
        {
            lock (gate)
            {
                if (!issues.Any(i => i.Key == issueKey)) { status = 404; return Errors("Issue Does Not Exist"); }
                var added = Multipart(body, contentType).Select(file => new JiraAttachment { IssueKey = issueKey, FileName = file.Key, Content = file.Value }).ToList();
                attachments.AddRange(added);
                status = 200;
                return new JArray(added.Select(a => new JObject { ["filename"] = a.FileName }));
            }
        }

        private static JObject Errors(string message) { return new JObject { ["errorMessages"] = new JArray(message), ["errors"] = new JObject() }; }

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
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
            return pair.Substring(0, Math.Max(0, pair.IndexOf(':')));
        }

        /// <summary>The files of a multipart/form-data body: their file names and contents.</summary>
        private static List<KeyValuePair<string, byte[]>> Multipart(byte[] body, string contentType)
        {
            var delimiter = Encoding.ASCII.GetBytes("--" + Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)").Groups[1].Value);
            var headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            var files = new List<KeyValuePair<string, byte[]>>();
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
                files.Add(new KeyValuePair<string, byte[]>(Path.GetFileName(Regex.Match(headers, "\\bfilename=\"([^\"]*)\"").Groups[1].Value),
                    body.AsSpan(start + headersLength + 4, next - headersLength - 4 - 2).ToArray()));
                at = start + next;
            }
            return files;
        }
    }
}
