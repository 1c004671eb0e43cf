/*
 * Three request/response pairs for the CooperateMission group (Info, Donate and Claim). Each is an
 * empty CSAGACommand subclass with no fields of its own.
 */
namespace Veltetor.CSAGA.Commands
{
    public static class CooperateMission
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class DonateRequest : CSAGACommand { }
        public class DonateResponse : CSAGACommand { }
        public class ClaimRequest : CSAGACommand { }
        public class ClaimResponse : CSAGACommand { }
    }
}
