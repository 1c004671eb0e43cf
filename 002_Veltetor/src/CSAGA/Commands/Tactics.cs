namespace Veltetor.CSAGA.Commands
{
    public static class Tactics
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class EnableRequest : CSAGACommand { }
        public class EnableResponse : CSAGACommand { }
    }
}
