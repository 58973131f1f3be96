// Stand-in for the body-scanning web service: scanner rooms (reserve, start, wait for the scan,
// the model location and the measurements, cancel), scan records, and the model files (cloud
// copy, the room's LAN copy, plain OBJ for the web viewer).
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace ScanService
{
    public partial class Server
    {
        public const double ReservationSeconds = 600;   // an idle reservation stops holding the room

        static bool Holds(Transaction t) =>
            (t.State == TxState.Reserved || t.State == TxState.Scanning) && (DateTime.UtcNow - t.LastActivity).TotalSeconds < ReservationSeconds;

        async Task<Reply> ScannerRoute(Request q, string[] s)
        {
            if (s.Length < 2) return Error(404, 40400, "no such path");
            Transaction tx;
            lock (Sync)
            {
                var u = TokenUser(q);
                if (u == null) return BadToken();
                if (s.Length == 2) return Reserve(q, u, s[1]);
                if (s.Length != 4 || !Transactions.TryGetValue(s[2], out tx) || tx.ScannerId != s[1] || tx.Username != u.Username)
                    return Error(404, 40400, "No such transaction");
                tx.LastActivity = DateTime.UtcNow;
                switch (s[3])
                {
                    case "start":
                        if (tx.State == TxState.Cancelled || tx.State == TxState.Done) return Error(400, 40004, "transaction is " + tx.State.ToString().ToLowerInvariant());
                        if (tx.State == TxState.Reserved) { tx.State = TxState.Scanning; tx.StartedAt = DateTime.UtcNow; }
                        return Json(new JsonObject { ["tid"] = tx.Tid, ["started"] = true }, "scan " + tx.Tid + " started, done in " + Options.ScanSeconds + " s");
                    case "cancel":
                        if (tx.State != TxState.Done) tx.State = TxState.Cancelled;
                        return Json(new JsonObject { ["tid"] = tx.Tid, ["cancelled"] = tx.State == TxState.Cancelled }, "tid " + tx.Tid + " " + tx.State.ToString().ToLowerInvariant() + ", room " + tx.ScannerId + " free");
                    case "wait_scan": case "wait_finish": case "wait_measurement": break;
                    default: return Error(404, 40400, "no such path");
                }
            }
            // Held open until the scan time since start has passed (or the transaction is cancelled).
            string fail = await WaitForScan(tx);
            if (fail != null) return Error(400, 40004, fail);
            var rec = tx.Record;
            switch (s[3])
            {
                case "wait_scan":
                    return Json(new JsonObject { ["tid"] = tx.Tid, ["scanned"] = true }, "scan " + tx.Tid + " done");
                case "wait_finish":
                    return Json(new JsonObject
                    {
                        ["id"] = rec.Id,
                        ["tid"] = tx.Tid,
                        ["md5"] = rec.Md5,
                        ["url"] = BaseUrl + "/files/" + rec.Id + ".tgs",
                        ["local_url"] = BaseUrl + "/lan/" + tx.ScannerId + "/" + tx.Tid + ".tgs",
                    }, "model of " + tx.Tid + " ready (" + rec.Tgs.Length + " bytes, md5 " + rec.Md5 + ")");
                default:
                    return Json(JsonNode.Parse(rec.MeasurementJson), "measurements of " + tx.Tid);
            }
        }

        Reply Reserve(Request q, User u, string id)
        {
            var sc = ScannersFile.Read(ScannersFile.Resolve(Options.ScannersFile)).FirstOrDefault(x => x.Id == id);
            if (sc == null) return Error(400, 40003, "scanner " + id + " is not active");
            if (q.Str("session_key") != sc.SessionKey) return Error(403, 40302, "wrong session key for " + id);
            var held = Transactions.Values.FirstOrDefault(t => t.ScannerId == id && Holds(t));
            if (held != null && held.Username != u.Username) return Error(403, 40303, "scanner " + id + " is busy (tid " + held.Tid + ")");
            if (held != null) held.State = TxState.Cancelled;   // the same user starting over
            var tx = new Transaction
            {
                Tid = Convert.ToHexString(RandomNumberGenerator.GetBytes(6)).ToLowerInvariant(),
                ScannerId = id, Username = u.Username, State = TxState.Reserved,
                ReservedAt = DateTime.UtcNow, LastActivity = DateTime.UtcNow,
            };
            Transactions[tx.Tid] = tx;
            return Json(new JsonObject { ["tid"] = tx.Tid, ["scanner_id"] = id, ["name"] = sc.Name }, "reserved " + sc.Name + " for " + u.Username + ", tid " + tx.Tid);
        }

        /// <summary>null when the scan is done (record built), else why it never will be.</summary>
        async Task<string> WaitForScan(Transaction tx)
        {
            while (true)
            {
                lock (Sync)
                {
                    if (tx.Record != null) return null;
                    if (tx.State == TxState.Cancelled) return "scan cancelled";
                    if (tx.StartedAt == null) return "scan not started";
                    double left = Options.ScanSeconds - (DateTime.UtcNow - tx.StartedAt.Value).TotalSeconds;
                    if (left <= 0)
                    {
                        Build(tx);
                        return null;
                    }
                }
                await Task.Delay(50);
            }
        }

        /// <summary>The scan: the user's body from the profile now, its model file and measurements.</summary>
        void Build(Transaction tx)
        {
            var u = Users[tx.Username];
            double h = u.Height ?? 170, w = u.Weight ?? 65;
            var body = new BodyModel(h, w);
            var rec = new ScanRecord
            {
                Id = Guid.NewGuid().ToString(), Tid = tx.Tid, Username = u.Username, ScannerId = tx.ScannerId,
                UpdatedAt = DateTime.UtcNow, Height = h, Weight = w,
                Tgs = TgsWriter.Write(body.Vertices, body.Faces), Obj = body.ToObj(),
                VertexCount = body.Vertices.Count, FaceCount = body.Faces.Count,
            };
            rec.Md5 = Convert.ToHexString(MD5.HashData(rec.Tgs)).ToLowerInvariant();
            JsonObject P(double[] p) => new JsonObject { ["x"] = p[0], ["y"] = p[1], ["z"] = p[2] };
            JsonObject line = new JsonObject(), value = new JsonObject(), point = new JsonObject();
            foreach (var g in body.Girths)
            {
                line[g.Name] = new JsonArray(g.Points.Select(p => (JsonNode)P(p)).ToArray());
                value[g.Name] = Math.Round(g.Perimeter, 1);
                point[g.Name] = P(g.Center);
            }
            rec.MeasurementJson = new JsonObject { ["Line"] = line, ["Value"] = value, ["Point"] = point }.ToJsonString();
            tx.Record = rec;
            tx.State = TxState.Done;
            Records.Add(rec);
            Log("scan " + tx.Tid + " of " + u.Username + " (height " + h + " cm, weight " + w + " kg"
                + (u.Height == null || u.Weight == null ? ", profile incomplete: defaults used" : "") + "): record " + rec.Id + ", "
                + rec.VertexCount + " vertices, " + rec.FaceCount + " faces; "
                + string.Join(", ", body.Girths.Select(g => g.Name + " " + Math.Round(g.Perimeter, 1).ToString(CultureInfo.InvariantCulture))));
        }

        Reply RecordsRoute(Request q, string[] s)
        {
            lock (Sync)
            {
                var u = TokenUser(q);
                if (u == null) return BadToken();
                if (s.Length == 1)
                {
                    var mine = Records.Where(r => r.Username == u.Username).OrderByDescending(r => r.UpdatedAt).ToList();
                    var arr = new JsonArray(mine.Select(r => (JsonNode)new JsonObject
                    {
                        ["id"] = r.Id, ["tid"] = r.Tid,
                        ["updated_at"] = r.UpdatedAt.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture),
                    }).ToArray());
                    return Json(new JsonObject { ["total"] = mine.Count, ["records"] = arr }, mine.Count + " records of " + u.Username);
                }
                var rec = Records.FirstOrDefault(r => r.Id == s[1] && r.Username == u.Username);
                if (rec == null || s.Length != 3) return Error(404, 40400, "No such record");
                if (s[2] == "tgs") return Bytes(rec.Tgs, "application/octet-stream", "model of record " + rec.Id + " (" + rec.Tgs.Length + " bytes)");
                if (s[2] == "size_xt") return Json(JsonNode.Parse(rec.MeasurementJson), "measurements of record " + rec.Id);
                return Error(404, 40400, "no such path");
            }
        }

        /// <summary>/files/{record}.tgs (cloud), /lan/{scanner}/{tid}.tgs (room copy), /models/{record}.obj.</summary>
        Reply FileRoute(Request q)
        {
            string[] s = q.Path.Trim('/').Split('/');
            string last = s[^1];
            lock (Sync)
            {
                if (s[0] == "lan")
                {
                    if (Options.LanDown) return Text(503, "scanner room LAN copy unavailable", "LAN copy is down");
                    var t = s.Length == 3 && Transactions.TryGetValue(last.Replace(".tgs", ""), out var tx) && tx.ScannerId == s[1] ? tx.Record : null;
                    return t == null ? Text(404, "no such model", "no such LAN model") : Bytes(t.Tgs, "application/octet-stream", "LAN copy of " + t.Tid);
                }
                int dot = last.LastIndexOf('.');
                var rec = dot > 0 ? Records.FirstOrDefault(r => r.Id == last.Substring(0, dot)) : null;
                if (rec != null && s[0] == "files" && last.EndsWith(".tgs")) return Bytes(rec.Tgs, "application/octet-stream", "cloud copy of " + rec.Id);
                if (rec != null && s[0] == "models" && last.EndsWith(".obj")) return Bytes(Encoding.ASCII.GetBytes(rec.Obj), "text/plain", "OBJ of " + rec.Id);
                return Text(404, "no such model", "no such model file");
            }
        }
    }
}
