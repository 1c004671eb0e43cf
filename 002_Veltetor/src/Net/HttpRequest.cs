namespace Veltetor.Net
{
    public class HttpRequest
    {
        public int ID;
        public string Session;
        public byte[] Data;
    }
}
