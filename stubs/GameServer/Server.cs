// Stand-in for the game's server: the HTTP endpoint that hands each request to the game rules.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        private HttpListener listener = new HttpListener();
        private Thread thread;
        private Game game;

        public Server(string url, string dataPath)
        {
            if (!new Uri(url).IsLoopback)
            {
                throw new ArgumentException("The server listens only on a loopback address: " + url);
            }
            listener.Prefixes.Add(url);
            game = new Game(dataPath);
        }

        public static string DefaultDataPath
        {
            get
            {
                string dir = AppContext.BaseDirectory;
                while (dir != null)
                {
                    string path = Path.Combine(dir, "001_part", "StreamingAssets", "ConstData");
                    if (Directory.Exists(path))
                    {
                        return path;
                    }
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                }
                return Path.Combine("001_part", "StreamingAssets", "ConstData");
            }
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Loop);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception)
                {
                    // The server stopped or the client left while answering: that answer is dropped.
                }
            }
        }

        void Handle(HttpListenerContext context)
        {
            byte[] answer;
            using (MemoryStream ms = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(ms);
                answer = game.Handle(context.Request.QueryString["session"], ms.ToArray());
            }
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = answer.Length;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }
}
