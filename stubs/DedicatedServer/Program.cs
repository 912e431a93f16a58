// Stand-in for the game's dedicated server: console entry, `DedicatedServer [port] [--data-version V]`.
using System;
using System.Threading;

namespace CallaDex.DedicatedServerStandIn
{
    public static class Program
    {
        public const int DefaultPort = 28080;

        public static int Main(string[] args)
        {
            int port = DefaultPort;
            string dataVersion = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data-version" && i + 1 < args.Length) dataVersion = args[++i];
                else if (!int.TryParse(args[i], out port) || port < 0 || port > 65535)
                {
                    Console.Error.WriteLine("usage: DedicatedServer [port] [--data-version V]");
                    return 2;
                }
            }

            var server = new StandInServer { DataVersion = dataVersion, Log = Console.Out };
            server.Start(port);
            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stopped.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (_, _) => server.Stop();
            stopped.Wait();
            server.Stop();
            return 0;
        }
    }
}
