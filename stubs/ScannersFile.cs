// The reader of the shared scanners file (stubs/scanners.txt): the rooms that the Bluetooth stand-in
// finds and the service stand-in serves. Compiled into both stand-ins (stubs/Plugins, stubs/ScanService).
using System;
using System.Collections.Generic;
using System.IO;

class Scanner
{
    public string Id, Name, SessionKey;
}

static class ScannersFile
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
