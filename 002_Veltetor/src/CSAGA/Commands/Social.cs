namespace Veltetor.CSAGA.Commands
{
    public static class Social
    {
        public class QueryRankRequest : CSAGACommand { }
        public class QueryRankResponse : CSAGACommand { }
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class QueryRequest : CSAGACommand { }
        public class QueryResponse : CSAGACommand { }
        public class RandomRequest : CSAGACommand { }
        public class RandomResponse : CSAGACommand { }
        public class AddRequest : CSAGACommand { }
        public class AddResponse : CSAGACommand { }
        public class RemoveRequest : CSAGACommand { }
        public class RemoveResponse : CSAGACommand { }
        public class PurchaseHistoryRequest : CSAGACommand { }
        public class PurchaseHistoryResponse : CSAGACommand { }
    }
}
