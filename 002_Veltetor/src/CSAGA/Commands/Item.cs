/*
 * Info and Use request/response pairs for the Item group, all empty CSAGACommand subclasses.
 */
namespace Veltetor.CSAGA.Commands
{
    public static class Item
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class UseRequest : CSAGACommand { }
        public class UseResponse : CSAGACommand { }
    }
}
