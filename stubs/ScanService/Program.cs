// Stand-in for the body-scanning web service: run it by itself.
// dotnet run --project stubs/ScanService -- [--port N] [--scan-seconds N] [--latest-build N] [--lan-down] [--scanners FILE]
using System;
using System.Globalization;
using System.Threading;

namespace ScanService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var o = new ServiceOptions();
            for (int i = 0; i < args.Length; i++)
            {
                string next = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port": o.Port = int.Parse(next); i++; break;
                    case "--scan-seconds": o.ScanSeconds = float.Parse(next, CultureInfo.InvariantCulture); i++; break;
                    case "--latest-build": o.LatestBuild = int.Parse(next); i++; break;
                    case "--lan-down": o.LanDown = true; break;
                    case "--scanners": o.ScannersFile = next; i++; break;
                    default:
                        Console.Error.WriteLine("usage: ScanService [--port N] [--scan-seconds N] [--latest-build N] [--lan-down] [--scanners FILE]");
                        return 2;
                }
            }
            var server = new Server(o);
            server.Start();
            var quit = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            quit.Wait();
            server.Stop();
            return 0;
        }
    }
}
