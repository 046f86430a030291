// Stand-in for UnityEngine.WWWForm: files added to a form, encoded as multipart/form-data for UnityWebRequest.Post.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Only file parts can be added here; Unity's WWWForm also has AddField for plain fields, which
    /// this stub lacks, so a form with no files gives an empty body.
    /// </summary>
    public class WWWForm
    {
        private readonly List<KeyValuePair<string[], byte[]>> files = new List<KeyValuePair<string[], byte[]>>();
        private readonly string boundary = "----StandInFormBoundary" + Guid.NewGuid().ToString("N");

        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            files.Add(new KeyValuePair<string[], byte[]>(new[] { fieldName, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream" }, contents));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "Content-Type", files.Count > 0 ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" }
                };
            }
        }

        public byte[] data
        {
            get
            {
                if (files.Count == 0) return new byte[0];
                using (var body = new MemoryStream())
                {
                    foreach (var f in files)
                    {
                        Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key[0] + "\"; filename=\"" + f.Key[1]
                            + "\"\r\nContent-Type: " + f.Key[2] + "\r\n\r\n");
                        body.Write(f.Value, 0, f.Value.Length);
                        Write(body, "\r\n");
                    }
                    Write(body, "--" + boundary + "--\r\n");
                    return body.ToArray();
                }
            }
        }

        private static void Write(Stream s, string text) { var b = Encoding.UTF8.GetBytes(text); s.Write(b, 0, b.Length); }
    }
}
