// Stand-in for Unity's WWW: file:// read from disk, http(s):// through HttpClient on a background task (hosts on this
// machine only; any other host fails as unreachable); either way it finishes on a later frame, on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private sealed class Reply { public byte[] data; public string error; public Dictionary<string, string> headers; }

        private static readonly HttpClient client = new HttpClient();
        private static readonly List<WWW> running = new List<WWW>();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly Task<Reply> task;
        private Reply reply;
        private Texture2D tex;
        private bool awaited;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Start(url ?? string.Empty, postData, headers, cancel.Token);
            running.Add(this);
        }

        public string url { get; }
        public bool isDone => reply != null;
        public override bool keepWaiting => !isDone;
        /// <summary>
        /// Progress jumps from 0 straight to 1 when the reply is taken in, while Unity's rises as
        /// the download goes.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public string error => reply?.error;
        public byte[] bytes => reply?.data ?? new byte[0];
        public string text => Decode(bytes);
        public Dictionary<string, string> responseHeaders => reply?.headers ?? new Dictionary<string, string>();

        public Texture2D texture
        {
            get
            {
                if (tex == null && isDone)
                {
                    tex = new Texture2D(2, 2);
                    ImageConversion.LoadImage(tex, bytes);
                }
                return tex;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
            if (reply == null) reply = new Reply { error = "Request aborted" };
            running.Remove(this);
        }

        // Called at the start of each frame: requests that finished since the last frame become done now. A request
        // is awaited once (up to 5 s), so one to this machine finishes in the frame after it was sent, as runs repeat.
        internal static void Frame()
        {
            foreach (WWW w in running.ToList())
            {
                // Unity never blocks a frame on a request, but here the first Frame after a
                // request is sent waits for it on the main thread.
                if (!w.awaited) { w.awaited = true; w.task.Wait(TimeSpan.FromSeconds(5)); }
                if (!w.task.IsCompleted) continue;
                running.Remove(w);
                if (w.reply == null) w.reply = w.task.Result;
            }
        }

        internal static void Reset()
        {
            foreach (WWW w in running.ToList()) w.Dispose();
        }

        private static Task<Reply> Start(string url, byte[] postData, Dictionary<string, string> headers, CancellationToken token)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                Reply r = File.Exists(path)
                    ? new Reply { data = File.ReadAllBytes(path), headers = new Dictionary<string, string>() }
                    : new Reply { error = "Cannot connect to destination host" };
                return Task.FromResult(r);
            }
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
                return Task.FromResult(new Reply { error = "Unsupported Protocol" });
            if (!uri.IsLoopback)
                return Task.FromResult(new Reply { error = "Cannot resolve destination host" });
            return Task.Run(() => Send(uri, postData, headers, token));
        }

        private static async Task<Reply> Send(Uri uri, byte[] postData, Dictionary<string, string> headers, CancellationToken token)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                foreach (var h in headers ?? new Dictionary<string, string>())
                {
                    if (request.Content != null && h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    else
                        request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (HttpResponseMessage response = await client.SendAsync(request, token))
                {
                    var reply = new Reply { data = await response.Content.ReadAsByteArrayAsync(token), headers = new Dictionary<string, string>() };
                    // Unity also puts the status line under a STATUS key in responseHeaders; this
                    // stub gives only the header fields themselves.
                    foreach (var h in response.Headers.Concat(response.Content.Headers)) reply.headers[h.Key] = string.Join(", ", h.Value);
                    if (!response.IsSuccessStatusCode) reply.error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    return reply;
                }
            }
            catch (OperationCanceledException) { return new Reply { error = token.IsCancellationRequested ? "Request aborted" : "Request timeout" }; }
            catch (HttpRequestException e) when (e.InnerException is SocketException s && s.SocketErrorCode == SocketError.HostNotFound)
            {
                return new Reply { error = "Cannot resolve destination host" };
            }
            catch (HttpRequestException) { return new Reply { error = "Cannot connect to destination host" }; }
            catch (Exception e) { return new Reply { error = e.Message }; }
        }

        private static string Decode(byte[] b) =>
            b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? Encoding.UTF8.GetString(b, 3, b.Length - 3) : Encoding.UTF8.GetString(b);
    }
}
