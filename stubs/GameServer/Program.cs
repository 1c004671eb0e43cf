// Stand-in for the game's server (a game's server is not rebuilt here): see README.md.
using System;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string url = "http://127.0.0.1:5080/";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--url")
                {
                    url = args[i + 1];
                }
            }
            Console.WriteLine("GameServer: " + url);
            return 0;
        }
    }
}
