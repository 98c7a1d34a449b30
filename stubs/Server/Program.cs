// Stand-in for the game's servers: the command that runs StandInServer until it is stopped.
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;

namespace StandIn
{
    /// <summary>
    /// dotnet run --project stubs/Server [-- --port N] [--lists DIR] [--codes FILE]
    /// The port is --port, else $GAME_SERVER_PORT, else 5080. The lists are --lists, else the
    /// src/Resources/Lists found above the current folder. --codes seeds the redeemable codes from
    /// {"CODE": {"products": [...], "expires"?: "..."}}.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            string env = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            if (!string.IsNullOrEmpty(env))
            {
                port = int.Parse(env);
            }
            string lists = null;
            string codes = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[++i]);
                        break;
                    case "--lists":
                        lists = args[++i];
                        break;
                    case "--codes":
                        codes = args[++i];
                        break;
                }
            }
            lists = lists ?? FindLists(Directory.GetCurrentDirectory()) ?? FindLists(AppContext.BaseDirectory);
            if (lists == null)
            {
                Console.Error.WriteLine("src/Resources/Lists not found; give --lists DIR");
                return 1;
            }

            var server = new StandInServer(lists, port);
            if (codes != null)
            {
                server.Accounts.AddCodes((JsonObject)JsonNode.Parse(File.ReadAllText(codes)));
            }
            server.Start();
            Console.WriteLine("[server] lists from " + Path.GetFullPath(lists) + "; stop with Ctrl+C");

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
            server.Stop();
            return 0;
        }

        private static string FindLists(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "src", "Resources", "Lists");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }
    }
}
