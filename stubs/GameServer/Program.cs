// Stand-in for the game's server: see README.md.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string url = "http://127.0.0.1:5080/";
            string data = Server.DefaultDataPath;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--url")
                {
                    url = args[i + 1];
                }
                else if (args[i] == "--data")
                {
                    data = args[i + 1];
                }
            }
            Server server = new Server(url, data);
            server.Start();
            Console.WriteLine("GameServer: " + url + " (Ctrl+C stops)");
            ManualResetEvent done = new ManualResetEvent(false);
            Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
            {
                e.Cancel = true;
                done.Set();
            };
            done.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
