namespace Veltetor.CSAGA.Commands
{
    public static class Quest
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class BeginRequest : CSAGACommand { }
        public class BeginResponse : CSAGACommand { }
        public class EndRequest : CSAGACommand { }
        public class EndResponse : CSAGACommand { }
        public class BeginEventRequest : CSAGACommand { }
        public class OpenRequest : CSAGACommand { }
        public class OpenResponse : CSAGACommand { }
        public class QueryCrusadeRequest : CSAGACommand { }
        public class QueryCrusadeResponse : CSAGACommand { }
    }
}
