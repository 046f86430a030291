// Stand-in for a Jira server, the console host: serves the projects of a folder until Ctrl+C or SIGTERM. Usage: JiraServer [--folder DIR] [--port N]
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Jira
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var folder = Path.Combine(Directory.GetCurrentDirectory(), "jira-data");
            var port = 0;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--folder") folder = Path.GetFullPath(args[i + 1]);
                else if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else throw new ArgumentException("Unknown option " + args[i] + "; usage: JiraServer [--folder DIR] [--port N]");
            }
            var stop = new ManualResetEventSlim();
            Action<PosixSignalContext> quit = signal => { signal.Cancel = true; stop.Set(); };
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, quit))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, quit))
            using (var server = JiraServer.Start(folder, port))
            {
                Console.WriteLine("Jira REST API v2 at " + server.RestUrl + " with the projects of " + folder + " ({KEY}.json). Ctrl+C stops.");
                stop.Wait();
            }
        }
    }
}
