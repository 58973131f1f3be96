// The host example: builds the two scenes in code, runs the frames and turns the commands read
// from standard input (one a line; a file can be piped in) into the taps, keys and native answers
// that reach the scripts. At the end of the input it quits.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Settings settings;
            try { settings = Settings.Parse(args); }
            catch (ArgumentException e) { Console.Error.WriteLine(e.Message); return 2; }
            using (var session = new Session(settings, Console.WriteLine))
            {
                string line;
                while (!session.Quit && (line = Console.ReadLine()) != null)
                    session.Execute(line);
            }
            return 0;
        }
    }
}
