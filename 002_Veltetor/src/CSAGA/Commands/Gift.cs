namespace Veltetor.CSAGA.Commands
{
    public static class Gift
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class ClaimRequest : CSAGACommand { }
        public class ClaimResponse : CSAGACommand { }
    }
}
