// Stand-in for the Unity engine: a download over HTTP (or from a local file), awaited with `yield return www`.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly Task<byte[]> task;
        private string failure;

        public WWW(string url)
            : this(url, null)
        {
        }

        public WWW(string url, byte[] postData)
        {
            task = Task.Run(delegate { return Fetch(url, postData); });
        }

        /// <summary>
        /// Internal in this stub, while Unity's WWW exposes isDone publicly.
        /// </summary>
        internal bool isDone
        {
            get
            {
                return task.IsCompleted;
            }
        }

        public string error
        {
            get
            {
                if (!task.IsCompleted)
                {
                    return null;
                }
                if (task.IsFaulted)
                {
                    return task.Exception.GetBaseException().Message;
                }
                if (task.IsCanceled)
                {
                    return "Aborted";
                }
                return failure;
            }
        }

        public byte[] bytes
        {
            get
            {
                if (!task.IsCompleted || task.IsFaulted || task.IsCanceled || task.Result == null)
                {
                    return new byte[0];
                }
                return task.Result;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }

        private byte[] Fetch(string url, byte[] postData)
        {
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                if (!File.Exists(path))
                {
                    failure = "Couldn't open file " + path;
                    return null;
                }
                return File.ReadAllBytes(path);
            }
            HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            using (HttpResponseMessage response = client.Send(request, cancel.Token))
            {
                MemoryStream body = new MemoryStream();
                response.Content.ReadAsStream(cancel.Token).CopyTo(body);
                if (!response.IsSuccessStatusCode)
                {
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                return body.ToArray();
            }
        }
    }
}
