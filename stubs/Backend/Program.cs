// Stand-in for the game backend (the REST server that RestClient calls), run on its own:
//   dotnet run --project stubs/Backend [-- --port N] [--data FILE]
// It serves until Ctrl+C.
using System;
using System.Threading;

namespace Backend
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = 0;
            string dataFile = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--data")
                    dataFile = args[i + 1];
            }

            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };

            using (var backend = GameBackend.Start(port, dataFile))
            {
                Console.WriteLine("Game backend stand-in on " + backend.Url + " (Ctrl+C stops it)");
                stopped.Wait();
            }
        }
    }
}
