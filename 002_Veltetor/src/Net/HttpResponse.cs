/*
 * Pairs the raw reply bytes and an error text with the request they answer.
 */
namespace Veltetor.Net
{
    public class HttpResponse
    {
        public HttpRequest Request;
        public byte[] Data;
        public string Error;
    }
}
