/*
 * Posts each request's bytes to the server with Unity's WWW and hands back an HttpResponse holding
 * either the error text or the reply bytes. Each SendRequest starts its own coroutine, so replies
 * can come back in any order. Request ties each reply back to what was sent.
 */
using System;
using System.Collections;
using UnityEngine;
using Veltetor.Net;

public class HttpServiceProvider : Singleton<HttpServiceProvider>, IHttpServiceProvider
{
    public event Action<HttpResponse> OnResponse;

    /// <summary>
    /// The game server's address: the player's "ServerURL" setting, or the local server.
    /// </summary>
    public static string ServerAddress
    {
        get
        {
            string url = AppContext.GetData("ServerURL") as string;
            return string.IsNullOrEmpty(url) ? "http://127.0.0.1:5080/" : url;
        }
    }

    public void SendRequest(HttpRequest req)
    {
        StartCoroutine(Post(req));
    }

    IEnumerator Post(HttpRequest req)
    {
        // The session goes in the query string, escaped, with null sent as empty. Passing req.Data
        // as the body makes WWW send a POST.
        WWW www = new WWW(ServerAddress + "?session=" + Uri.EscapeDataString(req.Session != null ? req.Session : string.Empty), req.Data);
        yield return www;

        HttpResponse res = new HttpResponse();
        res.Request = req;
        if (!string.IsNullOrEmpty(www.error))
        {
            res.Error = www.error;
        }
        else
        {
            res.Data = www.bytes;
        }
        www.Dispose();

        // With no subscriber the response is dropped.
        if (OnResponse != null)
        {
            OnResponse(res);
        }
    }
}
