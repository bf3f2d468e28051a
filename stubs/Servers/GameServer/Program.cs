// Stand-in for the game server: the console start. Arguments (or environment variables):
//   --port N      (GAME_SERVER_PORT, default 10080)   port on 127.0.0.1
//   --secret S    (GAME_SERVER_SECRET)                 key of the request signature
//   --data FILE   (GAME_SERVER_DATA)                   JSON file keeping the players; none: memory only
//   --chests FILE (GAME_SERVER_CHESTS)                 chest configuration; default chests.json beside the program
using System;
using System.IO;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string port = Setting(args, "--port", "GAME_SERVER_PORT") ?? "10080";
            string secret = Setting(args, "--secret", "GAME_SERVER_SECRET");
            string data = Setting(args, "--data", "GAME_SERVER_DATA");
            string chests = Setting(args, "--chests", "GAME_SERVER_CHESTS")
                ?? Path.Combine(AppContext.BaseDirectory, "chests.json");
            if (secret == null)
            {
                Console.Error.WriteLine("game server: no signature key (--secret or GAME_SERVER_SECRET)");
                return 2;
            }

            using (var server = new GameServer(int.Parse(port), secret, data, chests))
            {
                server.Start();
                Console.WriteLine("game server: listening on " + server.Url);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
                stop.Wait();
            }
            return 0;
        }

        private static string Setting(string[] args, string name, string variable)
        {
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == name)
                {
                    return args[i + 1];
                }
            }
            string value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}
