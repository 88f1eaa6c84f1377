// Runs the server stand-in: dotnet run --project stubs/Server [-- PORT [PROGRESS_FILE]]
// It keeps the users' progress in PROGRESS_FILE (default progress.json) and runs until stopped.
using System;
using System.Threading;

namespace ServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using var server = new GameServer(port, args.Length > 1 ? args[1] : "progress.json");
            server.Log = Console.WriteLine;
            Console.WriteLine("Server stand-in at " + server.Address + " (GAME_SERVER=" + server.Address + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
