namespace Veltetor.CSAGA.Commands
{
    public static class IAP
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class ClaimRequest : CSAGACommand { }
        public class ClaimResponse : CSAGACommand { }
        public class InitRequest : CSAGACommand { }
        public class InitResponse : CSAGACommand { }
    }
}
