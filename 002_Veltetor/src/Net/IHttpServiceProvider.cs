/*
 * Sends HTTP requests whose responses arrive later through an event.
 */
using System;
using UnityEngine;

namespace Veltetor.Net
{
    public interface IHttpServiceProvider
    {
        event Action<HttpResponse> OnResponse;
        void SendRequest(HttpRequest req);
    }
}
