/*
 * Info and Pick request/response pairs for the Daily group, all empty CSAGACommand subclasses.
 */
namespace Veltetor.CSAGA.Commands
{
    public static class Daily
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class PickRequest : CSAGACommand { }
        public class PickResponse : CSAGACommand { }
    }
}
