// Stand-in for the outside web services: the console entry point of the web-services stand-in.
using System;
using System.IO;
using System.Linq;

namespace WebServices
{
    /// <summary>
    /// WebServices PORT [WORLD_FILE] [--verbose]: serves until standard input closes or Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            bool verbose = args.Contains("--verbose");
            string[] rest = args.Where(a => a != "--verbose").ToArray();
            int port = rest.Length > 0 ? int.Parse(rest[0]) : 0;
            string worldFile = rest.Length > 1 ? rest[1] : Path.Combine(AppContext.BaseDirectory, "world.json");

            using (var server = new WebServicesServer(worldFile, port, verbose))
            {
                Console.WriteLine("Web-services stand-in on " + server.BaseUrl + " with " + worldFile + " (close stdin or Ctrl+C to stop)");
                while (Console.In.ReadLine() != null)
                {
                }
            }
        }
    }
}
