// Stand-in for Unity's WWWForm: fields and files encoded for real, as url-encoded text or, once a file is added,
// as multipart/form-data, with the matching Content-Type header.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private sealed class Part { public string name, fileName, mimeType; public byte[] value; }

        private readonly List<Part> parts = new List<Part>();
        private readonly string boundary = Guid.NewGuid().ToString("N");
        private bool containsFiles;

        /// <summary>
        /// Unity's WWWForm also has AddField overloads that take an int or an Encoding. Here only
        /// the string form exists, and text fields are always UTF-8.
        /// </summary>
        public void AddField(string fieldName, string value)
        {
            parts.Add(new Part { name = fieldName, value = Encoding.UTF8.GetBytes(value ?? string.Empty) });
        }

        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            containsFiles = true;
            parts.Add(new Part { name = fieldName, value = contents ?? new byte[0], fileName = fileName ?? fieldName + ".dat", mimeType = mimeType ?? "application/octet-stream" });
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = containsFiles ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                if (!containsFiles)
                    return Encoding.UTF8.GetBytes(string.Join("&", parts.Select(p => WebUtility.UrlEncode(p.name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(p.value)))));
                var ms = new MemoryStream();
                foreach (Part p in parts)
                {
                    string head = "--" + boundary + "\r\n" + (p.fileName == null
                        ? "Content-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + p.name + "\"\r\n\r\n"
                        : "Content-Type: " + p.mimeType + "\r\nContent-disposition: form-data; name=\"" + p.name + "\"; filename=\"" + p.fileName + "\"\r\n\r\n");
                    Write(ms, Encoding.UTF8.GetBytes(head));
                    Write(ms, p.value);
                    Write(ms, Encoding.UTF8.GetBytes("\r\n"));
                }
                Write(ms, Encoding.UTF8.GetBytes("--" + boundary + "--\r\n"));
                return ms.ToArray();
            }
        }

        private static void Write(Stream s, byte[] b) { s.Write(b, 0, b.Length); }
    }
}
