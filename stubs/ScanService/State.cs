// Stand-in for the body-scanning web service: settings, the in-memory state it keeps, and the
// shared scanners file (stubs/scanners.txt) that it re-reads at every request.
using System;
using System.Collections.Generic;
using System.IO;

namespace ScanService
{
    public class ServiceOptions
    {
        public int Port = 0;                  // 0 = pick a free port
        public float ScanSeconds = 3;         // time from /start until the scan is done
        public int LatestBuild = 0;           // 0 = the app's own build, so no update
        public bool LanDown;                  // the room's LAN copy (local_url) fails
        public string ScannersFile;           // null = walk up from the current directory
        public Action<string> Log = Console.WriteLine;
    }

    public class User
    {
        public string Username, Password, AuthToken;
        public int Provider;                  // 0 password, 1 Facebook, 3 WeChat
        public string Email, NickName, Birthday, Telephone, MobilePhone, Address;
        public int? Gender;
        public double? Height, Weight;
    }

    public class AccessToken
    {
        public string Token, Username;
        public DateTime Expires;
    }

    public class SmsCode
    {
        public string Phone, Code;
        public bool Confirmed;
    }

    public class Scanner
    {
        public string Id, Name, SessionKey;
    }

    public enum TxState { Reserved, Scanning, Done, Cancelled }

    /// <summary>One reservation of a scanner room, named by its tid.</summary>
    public class Transaction
    {
        public string Tid, ScannerId, Username;
        public TxState State;
        public DateTime ReservedAt, LastActivity;
        public DateTime? StartedAt;
        public ScanRecord Record;             // set when the scan time has passed
    }

    public class ScanRecord
    {
        public string Id, Tid, Username, ScannerId, Md5, Obj, MeasurementJson;
        public DateTime UpdatedAt;
        public double Height, Weight;
        public byte[] Tgs;
        public int VertexCount, FaceCount;
    }

    public class Feedback
    {
        public string Username, App, Comments, FileName;
        public byte[] Zip;
        public DateTime At;
    }

    public static class ScannersFile
    {
        /// <summary>The given path, else stubs/scanners.txt found walking up from the current directory.</summary>
        public static string Resolve(string given)
        {
            if (!string.IsNullOrEmpty(given)) return given;
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "stubs", "scanners.txt");
                    if (File.Exists(p)) return p;
                }
            }
            return null;
        }

        /// <summary>Lines "id name session_key"; '#' starts a comment; blank lines ignored.</summary>
        public static List<Scanner> Read(string path)
        {
            var list = new List<Scanner>();
            if (path == null || !File.Exists(path)) return list;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw;
                int hash = line.IndexOf('#');
                if (hash >= 0) line = line.Substring(0, hash);
                string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length >= 3) list.Add(new Scanner { Id = f[0], Name = f[1], SessionKey = f[2] });
            }
            return list;
        }
    }
}
