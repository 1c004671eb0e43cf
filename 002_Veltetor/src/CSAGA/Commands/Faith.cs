namespace Veltetor.CSAGA.Commands
{
    public static class Faith
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class ClaimRequest : CSAGACommand { }
        public class ClaimResponse : CSAGACommand { }
        public class BeginProduceRequest : CSAGACommand { }
        public class BeginProduceResponse : CSAGACommand { }
        public class EndProduceRequest : CSAGACommand { }
        public class EndProduceResponse : CSAGACommand { }
    }
}
