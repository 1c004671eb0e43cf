/*
 * Request/response pairs for the Equipment group as CSAGACommand subclasses. Only the Sell pair
 * adds fields, and every other class is empty.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Commands
{
    public static class Equipment
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class ReplaceRequest : CSAGACommand { }
        public class ReplaceResponse : CSAGACommand { }
        public class SellRequest : CSAGACommand
        {
            /// <summary>
            /// A list of long values, the same shape that Card.LockRequest uses for its two lists.
            /// </summary>
            public List<long> List;
        }
        public class SellResponse : CSAGACommand
        {
            public List<ISyncData> List;
        }
        public class RemoveRequest : CSAGACommand { }
        public class RemoveResponse : CSAGACommand { }
        public class LockRequest : CSAGACommand { }
        public class LockResponse : CSAGACommand { }
    }
}
