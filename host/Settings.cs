// The host's settings (command line, SPEC section 6).
using System;
using System.Globalization;

namespace Host
{
    public class Settings
    {
        public string Data = "./userdata";     // Application.persistentDataPath
        public string Lang = "en";             // system language: en, zh-TW or zh-CN
        public string Service;                 // null: start the service stand-in in-process
        public float TimeScale = 1;
        public bool Offline, Editor, BluetoothOff;
        public float ScanSeconds = 3;          // the in-process service's own settings
        public int LatestBuild;
        public bool LanDown;
        public string Scanners;                // shared scanners file (service and Bluetooth)

        public const string Usage =
            "usage: Host [--data DIR] [--lang en|zh-TW|zh-CN] [--service URL] [--timescale N] [--offline] [--editor]\n" +
            "            [--bluetooth-off] [--scan-seconds N] [--latest-build N] [--lan-down] [--scanners FILE]";

        public static Settings Parse(string[] args)
        {
            var s = new Settings();
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                // Next advances i past the value it returns, so the loop does not read that value
                // as a flag. A flag given last with no value throws, and the message includes the
                // usage text.
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(a + " needs a value\n" + Usage);
                // Invariant culture means "0.5" parses the same whatever the machine's locale.
                // Text that is not a number makes float.Parse throw rather than fall back to a
                // default.
                float Num() => float.Parse(Next(), CultureInfo.InvariantCulture);
                switch (a)
                {
                    case "--data": s.Data = Next(); break;
                    case "--lang": s.Lang = Next(); break;
                    // Trailing slashes are dropped, so a URL given as "…/api/" or "…/api//" is
                    // stored as "…/api".
                    case "--service": s.Service = Next().TrimEnd('/'); break;
                    case "--timescale": s.TimeScale = Num(); break;
                    case "--offline": s.Offline = true; break;
                    case "--editor": s.Editor = true; break;
                    case "--bluetooth-off": s.BluetoothOff = true; break;
                    case "--scan-seconds": s.ScanSeconds = Num(); break;
                    // The value is parsed as a float and then cast, so it is truncated: "12.9"
                    // gives 12.
                    case "--latest-build": s.LatestBuild = (int)Num(); break;
                    case "--lan-down": s.LanDown = true; break;
                    case "--scanners": s.Scanners = Next(); break;
                    default: throw new ArgumentException("unknown setting " + a + "\n" + Usage);
                }
            }
            // The check runs after the loop. It covers both the "en" default and the last of
            // several --lang flags, because a repeated flag overwrites the earlier value.
            if (s.Lang != "en" && s.Lang != "zh-TW" && s.Lang != "zh-CN")
                throw new ArgumentException("--lang must be en, zh-TW or zh-CN\n" + Usage);
            return s;
        }
    }
}
