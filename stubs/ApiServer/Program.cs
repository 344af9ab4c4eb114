// Stand-in for the game's API server: the program that starts it on the build info's ApiUrl.
//
// Usage: ApiServer
//   It listens on the ApiUrl in BuildInfo.txt beside the program and serves until the process is
//   killed.

using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;

namespace FenriNex.ApiServer
{
    public static class Program
    {
        public static int Main()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "BuildInfo.txt");
            string url = JsonNode.Parse(File.ReadAllText(path))?["ApiUrl"]?.GetValue<string>();
            if (string.IsNullOrEmpty(url))
            {
                Console.Error.WriteLine("no ApiUrl in " + path);
                return 1;
            }

            using (Server server = Server.Start(url))
            {
                Console.WriteLine("API server stand-in listening on " + server.Url);
                Console.Out.Flush();
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
