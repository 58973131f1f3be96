// Stand-in for the body-scanning web service: settings and the in-memory state it keeps (the shared
// scanners file it re-reads at every request is read by stubs/ScannersFile.cs).
using System;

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
}
