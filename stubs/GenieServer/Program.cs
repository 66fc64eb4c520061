// Starts the replacement for the Genie API server: GenieServer --port PORT [--catalog FILE]
using System;
using System.IO;
using System.Threading;

namespace GenieServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string catalogPath = Path.Combine(AppContext.BaseDirectory, "catalog.json");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                {
                    int.TryParse(args[i + 1], out port);
                }
                else if (args[i] == "--catalog")
                {
                    catalogPath = args[i + 1];
                }
            }
            if (port <= 0)
            {
                Console.Error.WriteLine("usage: GenieServer --port PORT [--catalog FILE]");
                return 2;
            }

            CatalogServer server = new CatalogServer(port, catalogPath);
            server.Start();
            Console.WriteLine("Genie server listening on " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
