// Stand-in for the body-scanning web service: the HTTP side. An HttpListener on 127.0.0.1 that
// routes on the path after any domain prefix ("/api/v1/..."), plus the fixed hosts the app names
// (WeChat OAuth, the NCSI probe) and the model files it hands out. Each request is logged with
// what was decided, on lines starting "[service] ".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace ScanService
{
    public partial class Server : IDisposable
    {
        public readonly ServiceOptions Options;
        public string BaseUrl { get; private set; }

        // State, public for tests; lock Sync while reading it from another thread.
        public readonly object Sync = new object();
        public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        public readonly Dictionary<string, AccessToken> AccessTokens = new Dictionary<string, AccessToken>();
        public readonly Dictionary<string, SmsCode> SmsCodes = new Dictionary<string, SmsCode>();
        public readonly Dictionary<string, Transaction> Transactions = new Dictionary<string, Transaction>();
        public readonly List<ScanRecord> Records = new List<ScanRecord>();
        public readonly List<Feedback> Feedbacks = new List<Feedback>();

        HttpListener m_listener;

        public Server(ServiceOptions o) { Options = o ?? new ServiceOptions(); }

        /// <summary>Starts listening and returns the base URL, e.g. "http://127.0.0.1:5123".</summary>
        public string Start()
        {
            int port = Options.Port;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port;
            m_listener = new HttpListener();
            m_listener.Prefixes.Add(BaseUrl + "/");
            m_listener.Prefixes.Add("http://localhost:" + port + "/");
            m_listener.Start();
            Task.Run(Loop);
            Log("listening on " + BaseUrl + " (scan " + Options.ScanSeconds + " s, latest build " + Options.LatestBuild
                + (Options.LanDown ? ", LAN copy down" : "") + ", scanners " + (ScannersFile.Resolve(Options.ScannersFile) ?? "none") + ")");
            return BaseUrl;
        }

        public void Stop()
        {
            var l = m_listener;
            m_listener = null;
            if (l == null) return;
            try { l.Close(); } catch (Exception) { }
            Log("stopped");
        }

        public void Dispose() => Stop();

        void Log(string s) => Options.Log?.Invoke("[service] " + s);

        async Task Loop()
        {
            while (m_listener != null)
            {
                HttpListenerContext ctx;
                try { ctx = await m_listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        /// <summary>What a handler decided: status, body, content type, and a note for the log.</summary>
        public class Reply
        {
            public int Status = 200;
            public byte[] Body;
            public string Type = "application/json";
            public string Note;
        }

        async Task Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string path = req.Url.AbsolutePath;
            Reply r;
            try
            {
                byte[] body;
                using (var ms = new MemoryStream()) { req.InputStream.CopyTo(ms); body = ms.ToArray(); }
                r = await Route(new Request { Method = req.HttpMethod, Path = path, Query = req.QueryString,
                    Token = req.Headers["X-User-Access-Token"], ContentType = req.ContentType, Body = body });
            }
            catch (Exception e)
            {
                r = Error(500, 50000, "internal error: " + e.Message);
            }
            Log(req.HttpMethod + " " + path + " -> " + r.Status + (r.Note != null ? " " + r.Note : ""));
            try
            {
                var res = ctx.Response;
                res.StatusCode = r.Status;
                res.ContentType = r.Type;
                res.ContentLength64 = r.Body.Length;
                res.OutputStream.Write(r.Body, 0, r.Body.Length);
                res.Close();
            }
            catch (Exception) { }
        }

        public class Request
        {
            public string Method, Path, Token, ContentType;
            public System.Collections.Specialized.NameValueCollection Query;
            public byte[] Body;
            JsonObject m_json;

            /// <summary>A field of the JSON body as text (numbers and booleans too), or null.</summary>
            public string Str(string key)
            {
                if (m_json == null)
                {
                    try { m_json = JsonNode.Parse(Body.Length > 0 ? Body : Encoding.UTF8.GetBytes("{}")) as JsonObject; }
                    catch (JsonException) { }
                    m_json ??= new JsonObject();
                }
                var n = m_json[key];
                if (n == null) return null;
                if (n is JsonValue v && v.TryGetValue(out string s)) return s;
                return n.ToJsonString();
            }
        }

        Task<Reply> Route(Request q)
        {
            string p = q.Path;
            int api = p.IndexOf("/api/v1/", StringComparison.Ordinal);
            if (api >= 0)
            {
                string[] s = p.Substring(api + 8).Trim('/').Split('/');
                switch (s[0])
                {
                    case "users": return Task.FromResult(Users_(q, s.Length > 1 ? s[1] : ""));
                    case "scanners": return ScannerRoute(q, s);
                    case "scan_records": return Task.FromResult(RecordsRoute(q, s));
                    case "feedbacks": return Task.FromResult(FeedbackPost(q));
                    case "updates": return Task.FromResult(UpdateCheck(q));
                }
            }
            else if (p.EndsWith("/sns/oauth2/access_token")) return Task.FromResult(WeChatOAuth(q));
            else if (p.EndsWith("/ncsi.txt")) return Task.FromResult(Text(200, "Microsoft NCSI", "probe"));
            else if (p.StartsWith("/files/") || p.StartsWith("/lan/") || p.StartsWith("/models/")) return Task.FromResult(FileRoute(q));
            return Task.FromResult(Error(404, 40400, "no such path"));
        }

        // ---- replies ----

        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static Reply Json(JsonNode n, string note, int status = 200) =>
            new Reply { Status = status, Body = Encoding.UTF8.GetBytes(n.ToJsonString(s_json)), Note = note };

        /// <summary>{"error":{"errno":N,"msg":"..."}} written compactly, errno first: the app cuts the
        /// number out of the text between `errno":` and the first comma.</summary>
        static Reply Error(int status, int errno, string msg) =>
            Json(new JsonObject { ["error"] = new JsonObject { ["errno"] = errno, ["msg"] = msg } }, "error " + errno + " " + msg, status);

        static Reply Text(int status, string text, string note) =>
            new Reply { Status = status, Body = Encoding.UTF8.GetBytes(text), Type = "text/plain", Note = note };

        static Reply Bytes(byte[] b, string type, string note) => new Reply { Body = b, Type = type, Note = note };

        /// <summary>The user of a valid X-User-Access-Token, else null. Call inside lock(Sync).</summary>
        User TokenUser(Request q)
        {
            if (q.Token == null || !AccessTokens.TryGetValue(q.Token, out var t) || t.Expires < DateTime.UtcNow) return null;
            return Users.TryGetValue(t.Username, out var u) ? u : null;
        }

        static Reply BadToken() => Error(401, 40101, "invalid or expired access token");

        static string NewToken() => Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
    }
}
