// Stand-in of the game's web server: the command line start.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// GameServer [port] [settings.json]: serves on 127.0.0.1:port (5080 when not given, 0 = any free port) until Ctrl+C
    /// or the process is killed. It does not read stdin, so it also runs as a background job.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            var server = new Server(port, args.Length > 1 ? args[1] : null);
            server.Start();
            Console.WriteLine("GameServer listening on " + server.Url);

            var stop = new ManualResetEvent(false);
            using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
            using var intr = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
