namespace Veltetor.CSAGA.Commands
{
    public static class Trophy
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
    }
}
