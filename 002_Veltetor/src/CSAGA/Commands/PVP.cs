namespace Veltetor.CSAGA.Commands
{
    public static class PVP
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class UpdateRequest : CSAGACommand { }
        public class UpdateResponse : CSAGACommand { }
        public class QueryRequest : CSAGACommand { }
        public class QueryResponse : CSAGACommand { }
        public class RerollSkillRequest : CSAGACommand { }
        public class RerollSkillResponse : CSAGACommand { }
        public class HistoryRequest : CSAGACommand { }
        public class HistoryResponse : CSAGACommand { }
        public class HistoryRequestV2 : CSAGACommand { }
        public class HistoryResponseV2 : CSAGACommand { }
    }
}
