// Stand-in for the Unity engine: WWW (HTTP over HttpClient, with the Engine.HostMap rewrite) and WWWForm.
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly object m_lock = new object();
        volatile bool m_done;
        string m_error;
        byte[] m_bytes = new byte[0];
        Dictionary<string, string> m_headers = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var task = Fetch(url, postData, headers == null ? null : new Dictionary<string, string>(headers));
        }

        public string url { get; }
        public bool isDone => m_done;
        public float progress => m_done ? 1f : 0f;
        public string error { get { lock (m_lock) return m_error; } }
        public byte[] bytes { get { lock (m_lock) return m_bytes; } }
        public string text
        {
            get
            {
                var b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return System.Text.Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public Dictionary<string, string> responseHeaders { get { lock (m_lock) return m_headers; } }
        public override bool keepWaiting => !m_done;

        /// <summary>Sets the texture's size from the PNG/JPEG data when it can.</summary>
        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (tex != null && m_done) tex.LoadImage(bytes);
        }

        // Sends requests for a mapped host (Engine.HostMap) to the mapped base URL instead.
        internal static string Rewrite(string url)
        {
            if (!System.Uri.TryCreate(url, System.UriKind.Absolute, out var u)) return url;
            Dictionary<string, string> map = Engine.HostMap;
            if (map == null || !map.TryGetValue(u.Host, out var target) || string.IsNullOrEmpty(target)) return url;
            return target.TrimEnd('/') + u.PathAndQuery + u.Fragment;
        }

        async System.Threading.Tasks.Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            string error = null;
            byte[] body = new byte[0];
            var hdrs = new Dictionary<string, string>();
            try
            {
                var target = Rewrite(url);
                if (target.StartsWith("file://", System.StringComparison.OrdinalIgnoreCase))
                {
                    var path = new System.Uri(target).LocalPath;
                    if (System.IO.File.Exists(path)) body = await System.IO.File.ReadAllBytesAsync(path);
                    else error = "Couldn't open file " + path;
                }
                else
                {
                    using var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
                    if (postData != null) req.Content = new ByteArrayContent(postData);
                    if (headers != null)
                        foreach (var h in headers)
                        {
                            if (req.Content != null && h.Key.StartsWith("Content-", System.StringComparison.OrdinalIgnoreCase))
                            {
                                req.Content.Headers.Remove(h.Key);
                                req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                            else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    using var resp = await s_client.SendAsync(req);
                    body = await resp.Content.ReadAsByteArrayAsync();
                    int code = (int)resp.StatusCode;
                    string reason = string.IsNullOrEmpty(resp.ReasonPhrase) ? resp.StatusCode.ToString() : resp.ReasonPhrase;
                    hdrs["STATUS"] = "HTTP/" + resp.Version.ToString(2) + " " + code + " " + reason;
                    foreach (var h in resp.Headers) hdrs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in resp.Content.Headers) hdrs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    if (code < 200 || code > 299) error = code + " " + reason;
                }
            }
            catch (System.Exception e)
            {
                error = Describe(e, url);
            }
            lock (m_lock) { m_error = error; m_bytes = body; m_headers = hdrs; }
            m_done = true;
        }

        static string Describe(System.Exception e, string url)
        {
            string host = System.Uri.TryCreate(url, System.UriKind.Absolute, out var u) ? u.Host : url;
            for (var x = e; x != null; x = x.InnerException)
                if (x is SocketException se)
                {
                    switch (se.SocketErrorCode)
                    {
                        case SocketError.HostNotFound:
                        case SocketError.NoData:
                        case SocketError.TryAgain:
                            return "Could not resolve host: " + host;
                        case SocketError.ConnectionRefused:
                            return "Cannot connect to destination host";
                        case SocketError.TimedOut:
                            return "Request timeout";
                    }
                    return "Cannot connect to destination host (" + se.Message + ")";
                }
            if (e is HttpRequestException) return "Cannot connect to destination host (" + e.Message + ")";
            if (e is System.UriFormatException || e is System.InvalidOperationException) return "<url> malformed";
            return e.Message;
        }
    }

    public class WWWForm
    {
        /// <summary>
        /// Unity's WWWForm also takes fields through AddField and exposes the encoded data; this
        /// one carries only its headers.
        /// </summary>
        readonly Dictionary<string, string> m_headers = new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };

        /// <summary>A mutable dictionary; entries may be replaced or added.</summary>
        public Dictionary<string, string> headers => m_headers;
    }
}
