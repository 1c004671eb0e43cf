/*
 * Carries a session string and a raw byte payload for one HTTP request.
 */
namespace Veltetor.Net
{
    public class HttpRequest
    {
        public string Session;
        public byte[] Data;
    }
}
