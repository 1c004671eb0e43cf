/*
 * Gallery sync message pair, in which only the request carries a field, an int Count.
 */
namespace Veltetor.CSAGA.Commands
{
    public static class Gallery
    {
        public class SyncRequest : CSAGACommand
        {
            public int Count;
        }
        public class SyncResponse : CSAGACommand { }
    }
}
