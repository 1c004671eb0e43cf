// The host example: plays the part of the Unity player and starts the program. See README.md.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// --server URL overrides the default; given twice, the last one wins, and a trailing
        /// --server with no value is ignored because the loop needs i + 1 in range.
        /// </summary>
        public static int Main(string[] args)
        {
            string server = "http://127.0.0.1:5080/";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--server")
                {
                    server = args[i + 1];
                }
            }
            // Stored under the name ServerURL so other code in the process can read it through
            // AppContext.GetData.
            AppContext.SetData("ServerURL", server);
            // The scene and prefab builders must be registered before the first scene loads.
            Scenes.Register();
            Player.RealPace = true;
            Player.LoadScene(0);
            // Waits for the start scene to hand over to scene 1, the preload scene, before
            // printing the first screen.
            Player.RunUntil(delegate { return Application.loadedLevel == 1; }, 10f);
            Console.Write(Player.Screen());

            ConcurrentQueue<string> input = new ConcurrentQueue<string>();
            // Console reads block, so a background thread feeds lines into the queue while the
            // main loop keeps running frames.
            Thread reader = new Thread(delegate()
            {
                string read;
                while ((read = Console.In.ReadLine()) != null)
                {
                    input.Enqueue(read);
                }
                // null marks the end of input; the main loop returns 0 when it dequeues it.
                input.Enqueue(null);
            });
            // A background thread does not keep the process alive once Main returns.
            reader.IsBackground = true;
            reader.Start();

            while (true)
            {
                string line;
                if (!input.TryDequeue(out line))
                {
                    Player.RunFrame();
                    continue;
                }
                if (line == null)
                {
                    return 0;
                }
                // At most three parts, so type NAME TEXT keeps spaces in its text: type name hello
                // world gives name and hello world.
                string[] parts = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                switch (parts[0])
                {
                    case "quit":
                        return 0;
                    case "screen":
                        Console.Write(Player.Screen());
                        break;
                    case "click":
                        // Substring(6) drops click and the space after it, so names with spaces
                        // work: click Gift Shop clicks Gift Shop.
                        if (parts.Length < 2 || !Player.Click(line.Trim().Substring(6).Trim()))
                        {
                            Console.WriteLine("no such object");
                        }
                        // A frame runs whether or not the click found its object.
                        Player.RunFrame();
                        break;
                    case "type":
                        if (parts.Length < 3 || !Player.TypeText(parts[1], parts[2]))
                        {
                            Console.WriteLine("no input named so");
                        }
                        Player.RunFrame();
                        break;
                    case "wait":
                        float seconds;
                        // Invariant culture makes 0.5 parse the same on any locale.
                        if (parts.Length < 2 || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                        {
                            Console.WriteLine("usage: wait SECONDS");
                            break;
                        }
                        Player.RunFor(seconds);
                        break;
                    default:
                        Console.WriteLine("commands: screen, click NAME, type NAME TEXT, wait SECONDS, quit");
                        break;
                }
            }
        }
    }
}
