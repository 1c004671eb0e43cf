namespace Veltetor.CSAGA.Commands
{
    public static class Ranking
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class QueryRequest : CSAGACommand { }
        public class QueryResponse : CSAGACommand { }
    }
}
